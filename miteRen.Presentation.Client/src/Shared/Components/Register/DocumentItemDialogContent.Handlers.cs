/*
 * Code-behind for a document-item edit dialog that keeps the item's price, discount, quantity and
 * VAT fields in step as the user types. Each value handler writes the new value onto ItemToEdit
 * and marks whether the price or discount was entered by hand or taken from the price list. It
 * then clears the register margin alert and, when the item is a TCalculation, recalculates it
 * through DocumentCalculationService. Delivery-note items also get a transaction-type selector
 * whose changes swap the VAT rate between the item's own rate and "N". Enter-key handling moves
 * focus from quantity to price to discount and then submits.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.DeliveryNote;
using miteRen.Presentation.Client.Model.Register;
using System.Reflection;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class DocumentItemDialogContent<TItem, TCalculation> : DocumentItemBaseDialogContent<TItem, TCalculation>
            where TItem : DocumentItemDto
            where TCalculation : DocumentItemDto
{
    /// <summary>
    /// Starts empty; OnInitialized fills it from the original VAT id for Article76a delivery-note
    /// items, otherwise from the item's own VATRateId.
    /// </summary>
    private string VATRateId { get; set; } = string.Empty;

    [Inject] private IVATRateProvider VATRateProvider { get; set; }
    [Inject] private ISDialogService DialogService { get; set; }
    [Inject] private IPricelistService PricelistService { get; set; }
    [Inject] private CommonLocalizer CommonLoc { get; set; }
    [Inject] private IDocumentCalculationService<TCalculation> DocumentCalculationService { get; set; }
    [Inject] private EnumLocalizer EnumLoc { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }
    [Inject] private IMapper Mapper { get; set; }

    private List<TransactionTypeModel> TransactionTypeList { get; set; } = [];
    private TransactionType TransactionType { get; set; }

    private Dictionary<TransactionType, string> TransactionTypes { get; set; } = [];

    private SLabelNumericKeyPadInput? CtrlQuantity { get; set; }
    private SLabelNumericKeyPadInput? CtrlPrice { get; set; }
    private SLabelNumericKeyPadInput? CtrlDiscount { get; set; }
    [Parameter] public string Discount1Text { get; set; } = string.Empty;
    private SLabelNumericKeyPadInput? CtrlDiscount2 { get; set; }
    [Parameter] public string Discount2Text { get; set; } = string.Empty;
    private SLabelNumericKeyPadInput? CtrlDiscount3 { get; set; }
    [Parameter] public string Discount3Text { get; set; } = string.Empty;
    private SLabelNumericKeyPadInput? CtrlFinalValue { get; set; }
    private SLabelTextBox? CtrlSerialNumber { get; set; }
    private SLabelTextBox? CtrlBatchNumber { get; set; }

    [Parameter] public bool IsSerialNumberVisible { get; set; }
    [Parameter] public bool IsBatchNumberVisible { get; set; }
    [Parameter] public bool IsVATRateVisible { get; set; }
    [Parameter] public bool ShowTransactionType { get; set; }
    [Parameter] public int DiscountCount { get; set; }
    private bool HasDiscountRow { get; set; } = true;
    private bool HasTransactionTypeRow { get; set; } = true;
    /// <summary>
    /// Grid row of the calculation block; OnInitialized lowers it by one for each optional row that
    /// is hidden, e.g. a non-delivery-note item with DiscountCount 0 ends at 9.
    /// </summary>
    private int CalculationRowIndex { get; set; } = 11;


    [Parameter] public EventCallback Submit { get; set; }
    [Parameter] public EventCallback OnSerialClicked { get; set; }
    [Parameter] public EventCallback OnBatchClicked { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (ItemToEdit is not null)
        {
            // Only delivery-note items carry a transaction type, so the localized type list is
            // built only for them.
            if (ItemToEdit is DeliveryNoteItemDto deliveryNoteItem)
            {
                TransactionTypes = EnumLoc.GetLocalizedEnum<TransactionType>() ?? [];

                TransactionTypeList = TransactionTypes
                   .Select(s => new TransactionTypeModel { Id = s.Key, Name = s.Value.ToString() })
                   .ToList();

                TransactionType = deliveryNoteItem.TransactionType;
                if (TransactionType == TransactionType.Article76a)
                {
                    // An Article76a item has its VAT id replaced by "N", so the saved original id
                    // is what the dialog shows.
                    VATRateId = deliveryNoteItem.OriginalVATRateId;
                }
            }

            // Also covers an Article76a item whose saved original id is empty.
            if (string.IsNullOrEmpty(VATRateId))
            {
                VATRateId = ItemToEdit.VATRateId;
            }

            // The transaction-type row is hidden for any item that is not a delivery note, and
            // when the ShowTransactionType parameter is false.
            if (ItemToEdit is not DeliveryNoteItemDto || !ShowTransactionType)
            {
                HasTransactionTypeRow = false;
                CalculationRowIndex--;
            }


        }

        // This runs even when ItemToEdit is null, so the row index is 10 when only the discount
        // row is hidden.
        if (DiscountCount == 0)
        {
            HasDiscountRow = false;
            CalculationRowIndex--;
        }
    }

    private void OnPriceChanged(decimal? value)
    {
        // Editing the base price always marks the price as manually entered, with no comparison
        // against the price list.
        ItemToEdit.ItemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        ItemToEdit.BasePrice = value;
        ResetMarginAlert();
    }

    private void OnPriceWithoutVATChanged(decimal? value)
    {
        ItemToEdit.ItemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        ItemToEdit.BasePriceWithoutVAT = value;
        ResetMarginAlert();
    }


    protected void OnValuesChanged(decimal? value)
    {
        {
            ItemToEdit.ItemPrice = value;
            ResetMarginAlert();

            // Recalculation only runs when the edited item is also of the calculation type;
            // otherwise only the price is stored.
            if (ItemToEdit is TCalculation item)
            {
                DocumentCalculationService.CalculateDocumentItem(item, true, ParameterLoader?.CompoundItemMode ?? 0);
            }
        }
    }

    protected void OnValuesWithoutVATChanged(decimal? value)
    {
        // Both prices are rounded to the same number of decimals before comparing, so 10.004
        // against a list price of 10.00 rounds to 10.00 on both sides and the source stays
        // FromPricelist. Decimal.Round rounds midpoints to even by default.
        if (decimal.Round(ItemToEdit.ItemPrice ?? 0, ParameterLoader?.CommonParameters?.QuantityNumberOfDecimals ?? 2) !=
            decimal.Round(ItemToEdit.PricelistItemPrice ?? 0, ParameterLoader?.CommonParameters?.QuantityNumberOfDecimals ?? 2))
        {
            ItemToEdit.ItemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        }
        else
        {
            ItemToEdit.ItemPriceSource = (int)ItemPriceSourceEnum.FromPricelist;
        }

        // Discounts are always compared at two decimals, whatever the configured setting.
        if (decimal.Round(ItemToEdit.DiscountPercent ?? 0, 2) != decimal.Round(ItemToEdit.PricelistItemDiscount ?? 0, 2))
        {
            ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        }
        else
        {
            ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;
        }

        ItemToEdit.ItemPriceWithoutVAT = value;
        ResetMarginAlert();


        if (ItemToEdit is TCalculation item)
        {
            // Among the handlers here, this is the only one that passes false as the second
            // argument to CalculateDocumentItem.
            DocumentCalculationService.CalculateDocumentItem(item, false, ParameterLoader?.CompoundItemMode ?? 0);
        }
    }

    private void OnDiscountChanged(decimal? value, string fieldName)
    {
        if (decimal.Round(ItemToEdit.ItemPrice ?? 0, ParameterLoader?.CommonParameters?.NumberOfDiscountDecimals ?? 2) !=
            decimal.Round(ItemToEdit.PricelistItemPrice ?? 0, ParameterLoader?.CommonParameters?.NumberOfDiscountDecimals ?? 2))
        {
            ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        }
        else
        {
            ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;
        }

        if (decimal.Round(ItemToEdit.DiscountPercent ?? 0, 2) != decimal.Round(ItemToEdit.PricelistItemDiscount ?? 0, 2))
        {
            ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        }
        else
        {
            ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;
        }

        // The field is found by name at runtime on the item's actual type, so one handler serves
        // every discount input. If the name matches no property, nothing is stored, but the margin
        // reset and recalculation still run.
        var property = ItemToEdit.GetType().GetProperty(fieldName);
        if (property != null)
        {
            property.SetValue(ItemToEdit, value);
        }
        ResetMarginAlert();


        if (ItemToEdit is TCalculation item)
        {
            DocumentCalculationService.CalculateDocumentItem(item, true, ParameterLoader?.CompoundItemMode ?? 0);
        }
    }

    private Task FocusToQuantity() =>
        CtrlQuantity?.Focus() ?? Task.CompletedTask;

    /// <summary>
    /// Skips focusing when the price is not editable or the control is not rendered yet.
    /// </summary>
    private async Task FocusToPrice()
    {
        if (IsPriceEditable && CtrlPrice is not null)
        {
            await CtrlPrice.Focus();
        }
    }

    private Task FocusToDiscount() =>
        CtrlDiscount?.Focus() ?? Task.CompletedTask;

    /// <summary>
    /// Enter moves focus quantity → price → discount, and Enter on the discount submits. If the
    /// price cannot be edited, quantity jumps straight to discount. Enter on any other control does
    /// nothing.
    /// </summary>
    protected async Task OnEnterKeyDown(object sender)
    {
        if (sender == CtrlQuantity)
        {
            if (IsPriceEditable && CtrlPrice is not null)
            {
                await FocusToPrice();
            }
            else if (CtrlDiscount is not null)
            {
                await FocusToDiscount();
            }
        }
        else if (sender == CtrlPrice)
        {
            await FocusToDiscount();
        }
        else if (sender == CtrlDiscount)
        {
            await Submit.InvokeAsync();
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Focus goes to quantity only on the first render and only when the dialog can be edited.
        // The short delay lets the rendered controls settle before focusing.
        if (firstRender && CtrlQuantity is not null && !IsReadOnly)
        {
            await Task.Delay(100);
            FocusToQuantity();
        }
    }

    private async Task OnQuantityChanged(decimal value)
    {
        // An item with a serial number can only hold a quantity of 1 or -1. Any other value, e.g.
        // 2, shows an error box and leaves the stored quantity unchanged.
        if (string.IsNullOrEmpty(ItemToEdit.SerialNumber) || value == -1 || value == 1)
        {
            ItemToEdit.Quantity = value;
        }
        else
        {
            await DialogService.ShowMessageBox(Loc.GetSerialNumberErrorTitle(),
                Loc.GetSerialNumberQuantityError(),
                "OK");
        }
    }

    private async Task OnTransactionTypeChanged(TransactionType transactionType)
    {
        if (ItemToEdit is DeliveryNoteItemDto deliveryNoteItem)
        {
            // The previous type is read before it is overwritten, because only a move from Taxed
            // to Article76a saves the original VAT values.
            var wasTaxed = deliveryNoteItem.TransactionType == TransactionType.Taxed;
            TransactionType = transactionType;
            deliveryNoteItem.TransactionType = transactionType;

            // On write-off from Sale the current VAT id, rate and amount are saved first; an item
            // on another untaxed type already carries "N" and 0 and keeps its saved values. The
            // following branch overwrites them with "N" and 0, so this must run before it.
            if (transactionType == TransactionType.Article76a && wasTaxed)
            {
                deliveryNoteItem.OriginalVATRateId = deliveryNoteItem.VATRateId;
                deliveryNoteItem.OriginalVATRate = deliveryNoteItem.VATRate;
                deliveryNoteItem.OriginalVATAmount = deliveryNoteItem.VATAmount;
            }


            if (transactionType != TransactionType.Taxed)
            {
                deliveryNoteItem.VATRateId = "N";
                deliveryNoteItem.VATRate = 0;
            }
            else
            {
                // Going back to Taxed looks up the rate saved in OriginalVATRateId, valid at the
                // current time. If the lookup returns null, the VAT id and rate already on the
                // item are kept.
                var vatRate = await VATRateProvider.GetVATRate(deliveryNoteItem.OriginalVATRateId, DateTime.Now);
                if (vatRate is not null)
                {
                    deliveryNoteItem.VATRateId = vatRate.VatItemId;
                    deliveryNoteItem.VATRate = vatRate.Rate;
                }
            }


            // Recalculates after the VAT change so amounts match the new rate.
            if (ItemToEdit is TCalculation item)
            {
                DocumentCalculationService.CalculateDocumentItem(item, true, ParameterLoader?.CompoundItemMode ?? 0);
            }
        }
    }

    /// <summary>
    /// Article76a items show a separate label, because their VAT id field holds the saved original
    /// rather than "N".
    /// </summary>
    private string VATRateLabel()
    {
        if (ItemToEdit is DeliveryNoteItemDto deliveryNote)
        {
            return deliveryNote.TransactionType == TransactionType.Article76a
                ? Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoVATID76a()
                : Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoVATID();
        }

        return Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoVATID();
    }

    /// <summary>
    /// Clears the insufficient-margin flag only on register invoice items, so the alert is no
    /// longer marked as shown after any price or discount change; other item types are left as they
    /// are.
    /// </summary>
    private void ResetMarginAlert()
    {
        if (ItemToEdit is RegisterInvoiceItem registerItem)
        {
            registerItem.InsufficientMarginAlerted = false;
        }
    }

    /// <summary>
    /// Focusing the serial or batch field just raises the parent's click callback.
    /// </summary>
    private Task OnSerialFocus() =>
        OnSerialClicked.InvokeAsync();

    private Task OnBatchFocus() =>
        OnBatchClicked.InvokeAsync();

}
