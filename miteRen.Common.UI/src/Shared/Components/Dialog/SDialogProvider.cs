using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;

namespace miteRen.Common.UI.Shared.Components.Dialog;

/// <summary>
/// Hosts the dialogs that ISDialogService shows: renders each reference's fragment, cascades itself
/// and the global dialog options to the SDialogInstance inside, and completes a dialog's result
/// when it is dismissed.
/// </summary>
public class SDialogProvider : ComponentBase, IDisposable
{
    [Inject] private ISDialogService DialogService { get; set; } = default!;
    [Inject] private CommonLocalizer Localizer { get; set; } = default!;

    /// <summary>Options every dialog falls back to; built-in defaults when not given.</summary>
    [Parameter] public SDialogOptions? Options { get; set; }

    private readonly List<ISDialogReference> _dialogs = new();

    protected override void OnInitialized()
    {
        DialogService.OnDialogInstanceAdded += Add;
        DialogService.OnDialogCloseRequested += CloseRequested;
    }

    private void Add(ISDialogReference dialog)
    {
        _dialogs.Add(dialog);
        InvokeAsync(StateHasChanged);
    }

    private void CloseRequested(ISDialogReference dialog, SDialogResult result) => DismissInstance(dialog.Id, result);

    public ISDialogReference? GetDialogReference(Guid id) => _dialogs.FirstOrDefault(d => d.Id == id);

    public void DismissInstance(Guid id, SDialogResult result)
    {
        var dialog = GetDialogReference(id);
        if (dialog == null) return;
        _dialogs.Remove(dialog);
        dialog.Dismiss(result);
        dialog.OnClose?.Invoke();
        InvokeAsync(StateHasChanged);
    }

    public void DismissAll()
    {
        foreach (var dialog in _dialogs.ToList()) DismissInstance(dialog.Id, SDialogResult.Cancel());
    }

    public void Refresh() => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<SDialogProvider>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(options =>
        {
            options.OpenComponent<CascadingValue<SDialogOptions>>(4);
            options.AddComponentParameter(5, "Value", Options ??= new SDialogOptions(Localizer));
            options.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
            {
                foreach (var dialog in _dialogs)
                {
                    // Rendered in place, not as a region of its own, so the dialogs are siblings and each keeps its
                    // instance by the key its fragment gives it (its id) when an earlier one closes.
                    dialog.RenderFragment(content);
                }
            }));
            options.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public void Dispose()
    {
        DialogService.OnDialogInstanceAdded -= Add;
        DialogService.OnDialogCloseRequested -= CloseRequested;
    }
}
