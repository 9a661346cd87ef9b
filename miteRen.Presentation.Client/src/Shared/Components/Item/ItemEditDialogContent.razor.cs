/*
 * Backs a dialog for editing one invoice item, with the shared edit logic coming from
 * DocumentItemBaseDialogContent. On initialization it fills the price segment options and picks a
 * starting segment. Manual price or discount edits set the item's fields, mark their source as
 * manually entered, and recalculate the item through the injected calculation service. Changing
 * the segment, or resetting to the default price, goes through the inherited ResetPrices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Shared.Components.Item;

public partial class ItemEditDialogContent : DocumentItemBaseDialogContent<RegisterInvoiceItem, InvoiceItemDto>
{
    [Inject]
    private IDocumentCalculationService<InvoiceItemDto> DocumentCalculationService { get; set; }

    [Inject]
    private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

    [Parameter]
    public int AmountNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public int QuantityNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public int DiscountNumberOfDecimals { get; set; } = 2;

    private const decimal MaximumPrice = 10000000m;
    /// <summary>
    /// Scales the price cap by MaxQuantity; a MaxQuantity of 5 gives 50,000,000.
    /// </summary>
    private decimal MaximumValue => MaximumPrice * MaxQuantity;
    /// <summary>
    /// A missing loader or missing common parameters hides the serial number field.
    /// </summary>
    private bool ShowSerialNumber => ItemToEdit.SerialNumberMode != Common.Enumerations.SerialNumberMode.None && (ParameterLoader?.CommonParameters?.SerialNumbersModule ?? false);

    // Computed per-field editable rules
    private bool CanEditQuantity => !IsReadOnly && ItemToEdit.Type != "V" && WorkOrderAllow;
    private bool CanEditPrice => !IsReadOnly && IsPriceEditable && WorkOrderAllow;
    /// <summary>
    /// Both the item's own DisableManualDiscount flag and the dialog's DisableDiscountEditing can
    /// lock the discount.
    /// </summary>
    private bool CanEditDiscount => !IsReadOnly && ItemToEdit.Type != "V" && !ItemToEdit.DisableManualDiscount && !DisableDiscountEditing && WorkOrderAllow;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Filling the list only while it is empty stops a repeated initialization from adding the
        // segments twice.
        if (PriceSegmentList.Count == 0)
        {
            var priceSegmentListData = PriceSegments.Select(segment => new IdTextModel<string>(segment.Id, segment.Name));

            PriceSegmentList.AddRange(priceSegmentListData);
        }

        // A segment that is already chosen is kept; otherwise a non-empty ForcedPriceList wins
        // over DefaultPriceSegment.
        if (string.IsNullOrEmpty(SelectedSegment))
        {
            SelectedSegment = !string.IsNullOrEmpty(ItemToEdit.ForcedPriceList) ? ItemToEdit.ForcedPriceList : DefaultPriceSegment;
        }
    }

    /// <summary>
    /// Base and item price both take the entered value, so a later recalculation starts from the
    /// manual price.
    /// </summary>
    private void OnPriceChanged(decimal? value)
    {
        ItemToEdit.BasePrice = value;
        ItemToEdit.ItemPrice = value;
        ItemToEdit.ItemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        RecalculateItem();
    }

    private void OnDiscountChanged(decimal? value)
    {
        ItemToEdit.DiscountPercent = value;
        ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        RecalculateItem();
    }

    private Task HandlePriceSegmentChanged(string value)
    {
        return ResetPrices(value);
    }

    private void RecalculateItem()
    {
        // Calculated from the VAT-inclusive values; compound item mode falls back to 0 when no
        // loader is set.
        DocumentCalculationService.CalculateDocumentItem(ItemToEdit, true, ParameterLoader?.CompoundItemMode ?? 0);
    }

    /// <summary>
    /// Passes segment "0" to the same ResetPrices path that a segment change uses.
    /// </summary>
    public Task ResetToDefaultPrice()
    {
        return ResetPrices("0");
    }
}
