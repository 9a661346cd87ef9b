using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Grid of invoice lines, the invoice twin of DeliveryNote/RegisterDeliveryNoteItems. A click on
/// a cell runs the handler registered under its column id (quantity, discount, edit).
/// </summary>
public partial class InvoiceItems : DocumentItems<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>
{
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    public TelerikGrid<RegisterInvoiceItem>? ItemGrid { get; set; }

    protected override string[] ColumnIds => ["Name", "Quantity", "DiscountPercent", "Value"];

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (string.IsNullOrEmpty(Id))
            Id = $"invoiceItems{Guid.NewGuid():N}";
        Events.Add("Name", item => ViewModel!.ShowItemEditDialog((RegisterInvoiceItem)item));
        Events.Add("Value", item => ViewModel!.ShowItemEditDialog((RegisterInvoiceItem)item));
    }

    protected override async Task ShowQuantityDialog(RegisterInvoiceItem item)
    {
        var result = await ViewModel!.PosDialogService.GetItemQuantityDialog(item.Quantity ?? 0, ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2);
        if (result != null)
        {
            await ViewModel.SetQuantity(item, result.Quantity ?? 0, false);
        }
    }

    protected override Task ShowDiscountDialog(RegisterInvoiceItem item, string FieldName = "DiscountPercent")
    {
        return ViewModel!.ShowItemDiscountDialog(item, FieldName);
    }

    private Task OnCellClicked(string columnId, object item)
    {
        if (IsReadonly || !Events.TryGetValue(columnId, out var handler))
            return Task.CompletedTask;
        return handler(item);
    }

    private string GetSelectedItemClass(RegisterInvoiceItem item)
        => LastAddeditem != null && LastAddeditem.Id.Equals(item.Id) ? "lastInvoiceItem" : string.Empty;

    /// <summary>
    /// Rebinds the grid after the invoice's legal person changed (its prices and discounts were
    /// recalculated by the view model).
    /// </summary>
    public Task RecalculateData(LegalPersonInfoDto legalPerson)
    {
        ItemGrid?.Rebind();
        return Rerender();
    }

    public Task Rerender()
    {
        return InvokeAsync(StateHasChanged);
    }
}
