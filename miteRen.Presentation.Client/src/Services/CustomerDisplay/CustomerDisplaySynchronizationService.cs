/*
 * Brings the customer display up to the back end's package revision, one run at a time behind a
 * gate. Each run resolves the POS context and mediator from a fresh scope and queries the package
 * info, then adopts the suggested interval. It then disables the display, skips, or makes sure the
 * revision's folder holds an extracted package. Finally it parses that folder's manifest and hands
 * it to the shared state service. A failed query, failed download or null manifest ends the run
 * with the state left as it was.
 */
using System.IO.Compression;
using System.Text.Json;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.CustomerDisplay;
using miteRen.Core.Application.Client.Features.RPC.CustomerDisplay;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Services;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>
/// Brings the customer display package of the current company up to the back end's revision:
/// downloads it, unpacks it beside the earlier ones and activates its manifest.
/// </summary>
public sealed class CustomerDisplaySynchronizationService(IServiceProvider services, CustomerDisplayStateService state, IAppDataDirectoryProvider appData)
{
    /// <summary>
    /// This file both marks a finished extraction and is the manifest read at the end.
    /// </summary>
    public const string ManifestFileName = "manifest.json";

    /// <summary>
    /// A count of 1 lets only one run proceed. A cancelled wait throws before the try block, so
    /// Release is never called for a slot that was not taken.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    /// <summary>The interval the back end asks for between synchronisations.</summary>
    public TimeSpan Interval { get; private set; } = TimeSpan.FromMinutes(CustomerDisplayPackageInfoDto.DefaultSynchronizationIntervalMinutes);

    public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            // A new scope per run resolves scoped services freshly and disposes them when the run
            // ends.
            using var scope = services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<IPosAppContext>();
            if (!context.HasContext)
                return;
            var companyId = context.CurrentPosDevice.CompanyID;
            var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();

            var info = await mediator.Send(new GetCustomerDisplayPackageInfoQuery(), cancellationToken);
            if (!info.Succeeded || info.Data is null)
                return;
            // Zero or negative values keep the current interval, so 0 leaves the default or the
            // last positive value in place.
            if (info.Data.SynchronizationIntervalMinutes > 0)
                Interval = TimeSpan.FromMinutes(info.Data.SynchronizationIntervalMinutes);
            if (!info.Data.Enabled)
            {
                state.Disable(companyId);
                return;
            }
            // Nothing to do when the active package already belongs to this company at this
            // revision. A change of company or revision falls through.
            if (state.Enabled && state.CompanyId == companyId && state.Revision == info.Data.Revision)
                return;

            var companyFolder = Path.Combine(appData.AppDataDirectory, "CustomerDisplay", companyId);
            // Each revision gets its own folder under the company folder, so earlier revisions
            // stay on disk beside the new one.
            var root = Path.Combine(companyFolder, info.Data.Revision.ToString());
            // When a manifest is already present, that revision is reused without downloading.
            if (!File.Exists(Path.Combine(root, ManifestFileName)))
            {
                var package = Path.Combine(companyFolder, $"{info.Data.Revision}.zip");
                // File.Delete throws when the folder is missing, as it is before the company's first package.
                Directory.CreateDirectory(companyFolder);
                // Removes a zip left by an earlier interrupted run; File.Delete does nothing when
                // the file does not exist.
                File.Delete(package);
                var download = await mediator.Send(new DownloadCustomerDisplayPackageCommand { DestinationPath = package, Revision = info.Data.Revision }, cancellationToken);
                if (!download.Succeeded)
                    return;
                // overwriteFiles lets a new extraction replace leftovers from an extraction that
                // stopped before writing the manifest.
                ZipFile.ExtractToDirectory(package, root, overwriteFiles: true);
                File.Delete(package);
            }

            await using var manifestStream = File.OpenRead(Path.Combine(root, ManifestFileName));
            var manifest = await JsonSerializer.DeserializeAsync<CustomerDisplayManifestDto>(manifestStream, new JsonSerializerOptions(JsonSerializerDefaults.Web), cancellationToken);
            if (manifest is null)
                return;
            state.Activate(companyId, root, manifest);
        }
        finally
        {
            _gate.Release();
        }
    }
}
