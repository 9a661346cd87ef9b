/*
 * Adds a picked item to the invoice being registered, and warns about items whose margin is too
 * low. AddSelectedItemRequest works on a copy of the item. It first rejects items the document
 * cannot take, then gets serial and batch numbers, then looks up price and discount through
 * PricelistService. Legal-person, scale and dialog overrides are applied on top in a fixed order
 * before the line is handed to AddInvoiceItem. Any cancelled dialog ends the request without
 * adding anything. AlertMargin collects the invoice items at or below the minimal margin and lists
 * them in one message box, flagging each so it is reported only once.
 */
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.UI;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Infrastructure.Client;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Shared;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.Blazor.Components;



namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel
        : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {

        /// <summary>
        /// Order matters, because each later step may overwrite the price or discount set by an
        /// earlier one. For the value passed to AddInvoiceItem, a scale price from configuredItem
        /// wins, then a price changed in the selection dialog, then a price captured in the
        /// portrait prompt, and last the EAN value.
        /// </summary>
        public async Task AddSelectedItemRequest(ItemDto item, ItemEANDto? EAN = null, RegisterInvoiceItem? configuredItem = null, bool showSelectionEntryDialog = false)
        {
            if (!AllowItemInsert)
                return;

            // Works on a copy so the serial, batch, price and discount edits below leave the
            // caller's item unchanged.
            var itemToAdd = new ItemDto();
            itemToAdd.CopyPropertiesFrom(item);

            if (itemToAdd.Type == "V")
            {
                // A type "V" item needs a legal person with a non-empty name on the document.
                if (Document.LegalPerson is null || string.IsNullOrEmpty(Document.LegalPerson.Name))
                {
                    await PosDialogService.GetSaleWarningMessage(
                        Loc.GetLegalPersonsAdvancesWarningsLegalPerson());
                    
                    return;
                }

                // A type "V" item is refused while the document already holds a type "V" line with
                // a negative value.
                if (Document.Items.Where(w => w.Type == "V" && w.Value < 0).Any())
                {
                    await PosDialogService.GetSaleWarningMessage(
                        Loc.GetLegalPersonsAdvancesWarningsUsedAdvances());

                    return;
                }
            }

            // This check runs for every item type, not only "V".
            if (itemToAdd.Id == CommonParameters.WholesaleAdvanceItemCode)
            {
                await PosDialogService.GetSaleWarningMessage(
                        Loc.GetLegalPersonsAdvancesWarningsWholesaleItem());
                return;
            }

            // In portrait mode, a new item without a configured source skips the serial and batch
            // dialogs below. Those values are collected later in the single portrait details
            // prompt instead.
            var newAdvanceOnPortrait = ScreenLayoutService.Mode == ScreenMode.Portrait && configuredItem is null;

            if (configuredItem != null)
            {
                // A configured item brings its own serial and batch numbers, so no dialog is
                // shown.
                itemToAdd.SerialNumber = configuredItem.SerialNumber;
                itemToAdd.BatchNumber = configuredItem.BatchNumber;
            }
            else
            {
                if (!newAdvanceOnPortrait)
                {
                    if (CommonParameters.SerialNumbersModule && itemToAdd.SerialNumberMode > SerialNumberMode.None)
                    {

                        var (result, serialNumber) = await PosDialogService.GetSerialNumberDialog(itemToAdd, CommonParameters.SerialNumberControl);
                        // Cancelling the serial number dialog abandons the whole insertion.
                        if (result == false)
                            return;
                        itemToAdd.SerialNumber = serialNumber;
                    }


                    if (CommonParameters.EnableBatch && itemToAdd.BatchNumberMode > BatchNumberMode.None)
                    {
                        var (result, batchNumber) = await PosDialogService.GetBatchNumberDialog(itemToAdd, itemToAdd.BatchNumberMode);
                        // A cancelled batch dialog aborts, except in RequiredInternal mode. There
                        // the item keeps its existing batch number and insertion continues.
                        if (result == false && itemToAdd.BatchNumberMode != BatchNumberMode.RequiredInternal)
                        {
                            return;
                        }
                        //insert batchnumber only for required_internal
                        itemToAdd.BatchNumber = result ? batchNumber : itemToAdd.BatchNumber;
                    }


                }
            }

            var legalPerson = Document.LegalPerson;
            // One query list is shared by the discount and price lookups. The quantity comes from
            // configuredItem first, then EAN, then defaults to 1. For example, an EAN quantity of
            // 3 with no configured item gives 3.
            var itemQueryList = new List<ItemInfo>(1)
            {
                new ItemInfo
                {
                    ItemCode = itemToAdd.Id,
                    Quantity = configuredItem?.Quantity ?? EAN?.Quantity ?? 1
                }
            };


            // Only the first discount result is used. It may be null if the lookup returns none.
            var discount = PricelistService.GetDiscount(
                    new GetDiscountQuery
                    {
                        Items = itemQueryList,
                        LegalPersonId = legalPerson?.Id,
                        DiscountMode = CommonParameters.DiscountMode
                    })
                .FirstOrDefault();

            // The price lookup combines the device's default segment, the document's forced
            // segment and the legal person's loyalty card validity. False is passed when there is
            // no legal person. The first value of the result is used.
            var price = PricelistService.GetPrices(
                    new GetPriceInfoQuery
                    {
                        Items = itemQueryList,
                        LegalPersonId = legalPerson?.Id,
                        DefaultPricelistId = CurrentPosDevice.DefaultPriceSegment,
                        ForcedPricelistId = Document.PriceSegmentId,
                        EnableLoyaltyCardPriceList = legalPerson?.LoyalityCardValid ?? false

                    })
                .Values.FirstOrDefault();

            // This discount is provisional, because the pricelist branch below can still replace
            // it.
            if (discount is not null)
                itemToAdd.DiscountPercent = discount.Discount;

            if (price is not null)
            {
                itemToAdd.Price = price.SellingPrice;

                //using the discount from pricelists
                if (ShouldApplyPriceInfoDiscount(discount, price))
                {
                    // A null pricelist discount becomes 0.
                    itemToAdd.DiscountPercent = price.Discount ?? 0;
                }
                // If the pricelist discount is the NoDiscountFound result, set the itemDiscount from segment
                else if (discount?.DiscountFound != true)
                {
                    // When the discount lookup returned nothing, or reported nothing found, the
                    // item's own default discount is used.
                    itemToAdd.DiscountPercent = itemToAdd.DefaultDiscountPercent;
                }
            }

            // A scale-priced configured item overrides the price from the pricelist.
            if (configuredItem?.ItemPriceSource == (int)ItemPriceSourceEnum.Scale)
                itemToAdd.Price = configuredItem.ItemPrice;

            // Check for Document LegalPerson setting
            if (CommonParameters.LegalPersonDiscountMode == (int)LegalPersonDiscountMode.ItemDiscount &&
                Document.LegalPerson != null &&
                Document.LegalPerson.Discount != decimal.Zero &&
                !this.HasPreferredDiscountFromCodeTable(discount))
            {
                // The legal-person discount is applied only in ItemDiscount mode, with a non-zero
                // person discount and no preferred code-table discount. How it competes with the
                // existing discount depends on the priority mode.
                if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LegalPersonFirst)
                {
                    // LegalPersonFirst applies the person's discount only when neither lookup
                    // produced a discount.
                    if (discount?.DiscountFound != true && price?.HasDiscount != true)
                    {
                        itemToAdd.DiscountPercent = Document.LegalPerson.Discount;
                        itemToAdd.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                    }
                }
                else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LegalPersonAlwaysFirst)
                {
                    // LegalPersonAlwaysFirst replaces whatever discount was found.
                    itemToAdd.DiscountPercent = Document.LegalPerson.Discount;
                    itemToAdd.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                }
                else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.HigherFirst &&
                        (Document.LegalPerson.Discount > itemToAdd.DiscountPercent || discount?.DiscountFound != true))
                {
                    // Example for HigherFirst: person 10, item 5 gives 10. Person 3, item 5 with a
                    // discount found keeps 5. A null item discount makes the comparison false, so
                    // then only a missing lookup discount lets the person's discount apply.
                    itemToAdd.DiscountPercent = Document.LegalPerson.Discount;
                    itemToAdd.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                }
                else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LowerFirst &&
                        (Document.LegalPerson.Discount < itemToAdd.DiscountPercent || discount?.DiscountFound != true))
                {
                    // LowerFirst mirrors HigherFirst. Person 3, item 5 gives 3, while person 10,
                    // item 5 with a discount found keeps 5.
                    itemToAdd.DiscountPercent = Document.LegalPerson.Discount;
                    itemToAdd.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                }
            }


            if (configuredItem?.ItemDiscountSource == (int)ItemPriceSourceEnum.Scale)
            {
                // A scale discount from the configured item overrides all the rules above,
                // including the legal-person discount.
                itemToAdd.DiscountPercent = configuredItem.DiscountPercent;
                itemToAdd.ItemDiscountSource = ItemPriceSourceEnum.Scale;
            }

            ItemSelectionEntryModel? selectionEntry = null;
            var priceDiscountChangedBySelection = false;
            if (showSelectionEntryDialog)
            {
                // The selection dialog is seeded with the current values, using 0 where the price
                // or discount is null.
                var initialPrice = itemToAdd.Price ?? 0m;
                var initialDiscount = itemToAdd.DiscountPercent ?? 0m;
                var updatedSelection = await PromptForItemSelectionEntry(itemToAdd, initialPrice, initialDiscount);
                // A null result means the dialog was cancelled, so nothing is added.
                if (updatedSelection is null)
                    return;

                selectionEntry = updatedSelection;
                // Only a price change is tracked here. It decides whether the selected price is
                // passed on as the line value.
                priceDiscountChangedBySelection = updatedSelection.Price != initialPrice;
                itemToAdd.Price = updatedSelection.Price;
                itemToAdd.DiscountPercent = updatedSelection.Discount;

                // A discount edited in the dialog is marked with the Scale source.
                if (updatedSelection.Discount != initialDiscount)
                    itemToAdd.ItemDiscountSource = ItemPriceSourceEnum.Scale;
            }

            // Prompt normal dialogs when selection dialog is not being processed
            decimal? portraitPriceForCompoundItem = null;
            bool shouldUsePortraitPriceDialog = false;
            if (newAdvanceOnPortrait)
            {
                // The portrait prompt offers optional serial numbers and manual batch numbers
                // only. Required serial modes are not offered here.
                bool showSerialNumberInput = CommonParameters.SerialNumbersModule &&
                    itemToAdd.SerialNumberMode == SerialNumberMode.Optional;

                bool showBatchInput = CommonParameters.EnableBatch &&
                    (itemToAdd.BatchNumberMode == BatchNumberMode.OptionalManual ||
                        itemToAdd.BatchNumberMode == BatchNumberMode.RequiredManual);

                // A base price is asked for only when no selection dialog ran and the price is
                // missing or zero. In addition, the item must be non-compound or compound items
                // must use Standard mode.
                bool captureBasePriceForCompound =
                    selectionEntry is null &&
                    (itemToAdd.Price is null || itemToAdd.Price == 0) &&
                    (itemToAdd.CompoundAmount == 0 || CommonParameters.CompoundItemMode == CompoundItemMode.Standard);

                if (showSerialNumberInput || showBatchInput || captureBasePriceForCompound)
                {
                    SelectItemDetailsPortraitModel? portraitResult =
                        await PromptForPortraitItemDetails(
                            itemToAdd, 
                            itemToAdd.SerialNumber, 
                            itemToAdd.Price, 
                            itemToAdd.BatchNumber, 
                            showSerialNumberInput, 
                            captureBasePriceForCompound,
                            showBatchInput);


                    // Cancelling the portrait prompt abandons the insertion.
                    if (portraitResult == null) return;

                    // Serial and batch are taken from the prompt even if their inputs were hidden,
                    // so the prompt result must carry the values passed in.
                    itemToAdd.SerialNumber = portraitResult.SerialNumber;
                    itemToAdd.BatchNumber = portraitResult.BatchNumber;
                    if (captureBasePriceForCompound)
                    {
                        // The captured price also becomes the value passed to AddInvoiceItem,
                        // unless a scale price or a changed selection price takes precedence.
                        portraitPriceForCompoundItem = portraitResult.Price;
                        shouldUsePortraitPriceDialog = true;
                        itemToAdd.Price = portraitResult.Price;
                    }
                }
            }

            // set IsAdvanceDocument
            if (itemToAdd.Type == "V")
                HeaderViewModel.IsAdvanceDocument = true;

            // Add the item to the document
            await AddInvoiceItem(
                itemToAdd,
                quantity: selectionEntry?.Quantity ?? configuredItem?.Quantity ?? EAN?.Quantity,
                value: configuredItem?.ItemPriceSource == (int)ItemPriceSourceEnum.Scale
                    ? configuredItem.ItemPrice
                    : priceDiscountChangedBySelection
                        ? selectionEntry?.Price
                        : shouldUsePortraitPriceDialog
                            ? portraitPriceForCompoundItem
                            : EAN?.Value,
                fromSelectionEntry: configuredItem is not null || shouldUsePortraitPriceDialog || selectionEntry is not null
                );

            // Scrolls the items list back to its start after the add. Null-conditionals make this
            // a no-op when the navigation state or list reference is absent.
            RegisterNavigationContainer?.RegisterNavigationReadyToEditState?.InvoiceItemsRef?.ScrollToStart();
        }
         public async Task AlertMargin(InvoiceDto invoice)
        {
            // Does nothing when margin colouring is off or no navigation container is attached.
            if (!CommonParameters.ColorInsufficientMargin || RegisterNavigationContainer is null)
                return;

            // Picks items that allow manual discount and have a margin at or below MinimalMargin
            // and were not already alerted. Items that are not RegisterInvoiceItem become null and
            // still pass the alerted filter, so the loop below guards against null.
            var itemsWithNoEnoughMargin = invoice.Items.Where(item => !item.DisableManualDiscount && item.Margin <= CommonParameters.MinimalMargin)
                .Select(item => item as RegisterInvoiceItem)
                .Where(item => item?.InsufficientMarginAlerted != true)
                .ToList();

            // No dialog is shown when every low-margin item has already been alerted.
            if (itemsWithNoEnoughMargin.Count == 0)
                return;

            // The minimal margin is multiplied by 100 for display. For example, 0.15 is shown as
            // 15.
            var sb = new StringBuilder(Loc.GetItemsMarginErrorMinimumRequired((CommonParameters.MinimalMargin * 100)));

            foreach (var item in itemsWithNoEnoughMargin)
            {
                // Setting the flag keeps later calls from listing the same item again.
                if (item != null)
                    item.InsufficientMarginAlerted = true;
                
                sb.AppendLine(Loc.GetItemsMarginErrorItem(item?.Name, item?.MarginText));
            }

            // The collected text is rendered as markup. The yes button is configured as disabled.
            await DialogService.ShowMessageBox(Loc.GetItemsMarginErrorTitle(), new MarkupString(sb.ToString()), "OK", btnYesSetup: w => w.Enabled = false);
        }
    }
}
