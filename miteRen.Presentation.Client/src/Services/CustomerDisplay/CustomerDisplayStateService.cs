/*
 * Holds whether the customer display is enabled and which manifest, content root and company are
 * in effect. Activate rewrites each manifest item's ResolvedUrl in place before publishing. Items
 * with a package path get a URL under a fixed local host built from the escaped last folder of the
 * root, with backslashes turned to forward slashes. Url sources keep their own Url, and all other
 * items get null. The fields are swapped together under a lock, and Changed fires afterwards.
 * Disable clears the root and manifest but keeps the earlier company id when none is passed.
 */
using miteRen.Common.DTOs.CustomerDisplay;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

public sealed class CustomerDisplayStateService
{
    private readonly object _gate = new();
    private CustomerDisplayManifestDto? _manifest;
    private string? _activeRoot;
    private string? _companyId;
    private bool _enabled;

    public event EventHandler? Changed;

    public bool Enabled { get { lock (_gate) return _enabled; } }
    public CustomerDisplayManifestDto? Manifest { get { lock (_gate) return _manifest; } }
    public string? ActiveRoot { get { lock (_gate) return _activeRoot; } }
    public string? CompanyId { get { lock (_gate) return _companyId; } }
    public long Revision { get { lock (_gate) return _manifest?.Revision ?? 0L; } }

    public void Activate(string companyId, string root, CustomerDisplayManifestDto manifest)
    {
        // Trimming the trailing separator first means a root such as "C:\displays\pkg\" yields
        // "pkg" instead of an empty name.
        var packageFolder = Path.GetFileName(Path.TrimEndingDirectorySeparator(root));
        foreach (var item in manifest.Items)
        {
            if (!string.IsNullOrWhiteSpace(item.PackagePath))
                item.ResolvedUrl = $"https://customer-display.local/{Uri.EscapeDataString(packageFolder)}/{item.PackagePath.Replace('\\', '/')}";
            else if (item.Source == CustomerDisplaySourceType.Url)
                item.ResolvedUrl = item.Url;
            else
                item.ResolvedUrl = null;
        }

        lock (_gate)
        {
            _companyId = companyId;
            _activeRoot = root;
            _manifest = manifest;
            _enabled = true;
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Disable(string? companyId = null)
    {
        lock (_gate)
        {
            _companyId = companyId ?? _companyId;
            _activeRoot = null;
            _manifest = null;
            _enabled = false;
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }
}
