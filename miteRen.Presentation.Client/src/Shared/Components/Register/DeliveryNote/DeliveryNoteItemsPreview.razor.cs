/*
 * Shows a delivery note's items read-only. On initialisation it subscribes to the cascaded view
 * model's item-change event and loads the items. Each change or refresh schedules a re-render
 * through InvokeAsync, and Dispose removes the subscription.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;

/// <summary>
/// Read-only list of an issued delivery note's lines, the delivery-note twin of
/// InvoiceItemsPreview; the items come from the cascaded preview view model.
/// </summary>
public partial class DeliveryNoteItemsPreview : ItemsPreview<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>
{
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    [CascadingParameter]
    public RegisterDeliveryNoteViewModel? DeliveryNoteModel { get; set; }

    [Parameter]
    public string Height { get; set; } = "100%";

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The cascading value may be missing, so every use checks for null, and a missing model
        // leaves no subscription to undo.
        if (DeliveryNoteModel != null)
            DeliveryNoteModel.OnDocumentItemChanged += DeliveryNoteModel_OnDocumentItemChanged;
        RefreshDocumentItems();
    }

    private void DeliveryNoteModel_OnDocumentItemChanged(object? sender, RegisterBaseViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel> e)
    {
        // InvokeAsync runs the re-render on the renderer's dispatcher, which makes the event safe
        // to raise from another thread; the returned task is discarded.
        _ = InvokeAsync(StateHasChanged);
    }

    protected override void RefreshDocumentItems()
    {
        DeliveryNoteModel?.GetDocumentItems();
        _ = InvokeAsync(StateHasChanged);
    }

    protected override async Task<bool> HasRegisterCompoundItems()
    {
        // && short-circuits, so without a model the result is false and nothing is awaited.
        return DeliveryNoteModel != null && await DeliveryNoteModel.HasCompoundItems();
    }

    /// <summary>
    /// Unsubscribes so the view model no longer keeps this component reachable after it is removed.
    /// </summary>
    public override void Dispose()
    {
        if (DeliveryNoteModel != null)
            DeliveryNoteModel.OnDocumentItemChanged -= DeliveryNoteModel_OnDocumentItemChanged;
    }
}
