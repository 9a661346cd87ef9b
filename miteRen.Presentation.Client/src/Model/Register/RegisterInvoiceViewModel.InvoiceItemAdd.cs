/*
 * Adds an item to the register invoice being edited, either by raising the quantity of a matching
 * line or by building a new line. A new line may first prompt for a price. It is then mapped from
 * the item, calculated, and saved through an add command unless a technical correction is in
 * progress. Finally it is placed either among the compound item's sub-items or among the
 * document's items. Both paths share a closing sequence that recalculates every line, refreshes
 * the legal-person discount table and saves the draft. A failed backend save throws a
 * UserFriendlyException, which skips that closing sequence.
 */
#region Using Directives

using System.Linq;
using System.Text.Json;
using AutoMapper;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using Microsoft.AspNetCore.Components;
using Microsoft.Win32;
using MimeKit;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Common.DTOs.Document.Invoice;
using System.ComponentModel.Design;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Common.UI;
using miteRen.Common.UI.Helpers;
using System.Linq.Expressions;
using System.Security.Cryptography;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Presentation.Client.Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Intrinsics.Arm;
using System.Threading.Tasks;


#endregion
namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    /// <summary>
    /// The optional description, quantity and value override the mapped item's defaults, but only
    /// when a new line is built. Loyalty benefits and skipPricePrompt bypass the zero-price prompt.
    /// </summary>
    public async Task AddInvoiceItem(ItemDto item, string description = null, decimal? quantity = null, decimal? value = null,
        bool fromSelectionEntry = false, bool skipPricePrompt = false, bool isLoyalityBenefit = false)
    {
        // This runs before any check, so even an add that later returns early still clears the
        // last printed invoice.
        await ClearLastPrintedInvoice();

        if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.InReturnCollected)
        {
            // vraćamo u startup state pošto da se ovdje nađemo dodali smo novi item (novim scanom) 
            await GoToState(RegisterInvoiceState.Startup);
        }

        RegisterInvoiceItem existingItem = null;
        RegisterInvoiceItem newItem = null;

        // Lines chosen through a selection entry always become new lines, even when merging of
        // equal items is on.
        if (IncreaseSameItemQuantity && fromSelectionEntry == false)
        {
            // The match is the first line whose ItemCode equals the item's Id. Cast throws if that
            // line is not a RegisterInvoiceItem.
            existingItem = Document.Items
                .Where(x => IsDocumentItemEqual(x, item))
                .Cast<RegisterInvoiceItem>()
                .FirstOrDefault();

            if (existingItem != null)
            {
                // The merge always adds exactly one and ignores the quantity argument, so a line
                // at 2 becomes 3.
                existingItem.Quantity = existingItem.Quantity + 1;
                InvoiceCalculationService.CalculateDocumentItem(existingItem, calculateFromVAT: true, ParameterLoader.CompoundItemMode);


                // During a technical correction the change stays in memory only and no update
                // command is sent.
                if (RegisterStateViewModel.IsTechnicalCorrection == false)
                {
                    UpdateInvoiceItemCommand cfg = new UpdateInvoiceItemCommand { InvoiceItemDto = existingItem };
                    var updateResult = await SendInScope(cfg);
                    // A null result, an unsuccessful result, or a Data value of false all count as
                    // failure.
                    if (updateResult == null || updateResult.Succeeded == false || updateResult.Data == false)
                    {
                        // The undo takes 3 back to 2 and recalculates, so the line's amounts match
                        // its quantity again before the exception leaves the method.
                        existingItem.Quantity = existingItem.Quantity - 1;
                        InvoiceCalculationService.CalculateDocumentItem(existingItem, calculateFromVAT: true, ParameterLoader.CompoundItemMode);
                        throw new UserFriendlyException(updateResult?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateInvoice());
                    }
                }
                OnDocumentItemChanged?.Invoke(existingItem, this);
                OnScrollToItem?.Invoke(this, existingItem);
            }
        }

        // This path also runs when merging is on but no matching line was found.
        if (existingItem == null)
        {
            decimal? itemDiscountOverAmount = item.DiscountPercent;
            decimal itemPrice = item.Price ?? 0;
            // The price source starts as pricelist and becomes manually entered only when the
            // dialog or the value argument supplies the price.
            int itemPriceSource = (int)ItemPriceSourceEnum.FromPricelist;
            int itemDiscountSource = (int)item.ItemDiscountSource;

            // SmallAdjustmentNew is only ever set here, never cleared. It requires automatic mode,
            // an adjustment already applied, and the literal type and VAT rate codes checked
            // below.
            if (SmallAdjustmentMode == InvoiceSmallAdjustmentMode.Automatic && SmallAdjustmentApplied)
            {
                if (item.Type == "S" || item.Type == "A")
                {
                    if (item.VATRateId == "S")
                    {
                        SmallAdjustmentNew = true;
                    }
                }
            }

            // The prompt appears only for a zero price. Items with a nonzero compound amount are
            // also exempt, unless compound mode is standard.
            if (!skipPricePrompt && !isLoyalityBenefit && itemPrice == 0 && (item.CompoundAmount == 0 || CommonParameters.CompoundItemMode == CompoundItemMode.Standard))
            {
                var prompted = await PosDialogService.GetItemPriceDialog(item.Id, item.Name, null, null, null, ParameterLoader.PriceNumberOfDecimals);
                // When both dialog results are null, the method returns before anything is built
                // or saved.
                if (prompted.Item1 == null && prompted.Item2 == null)
                {
                    return;
                }

                // Only a positive price is taken. Zero or negative falls through, and when
                // AllowItemsWithValue0 is true the line goes on at price 0 with the pricelist
                // source.
                if (prompted.Item2 is > 0)
                {
                    itemPrice = prompted.Item2.Value;
                    itemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                }
                else if (ParameterLoader.CommonParameters?.AllowItemsWithValue0 != true)
                {
                    await DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetInvoicesInvoicePriceZeroError(), "OK");
                    return;
                }
            }

            newItem = Mapper.Map<RegisterInvoiceItem>(item);
            newItem.Id = GuidHelper.GetUUID();
            newItem.Quantity = 1;
            newItem.IsLoyalityBenefit = isLoyalityBenefit;
            newItem.VATRate = GetVatRate(item.VATRateId) ?? 0;
            // Lines added while editing a compound item carry no InvoiceId.
            newItem.InvoiceId = RegisterStateViewModel.IsCompoundEdit == false ? Document.Id : null;
            newItem.ItemPrice = itemPrice;
            newItem.ItemDiscountSource = itemDiscountSource;
            newItem.DiscountPercent = itemDiscountOverAmount;
            // With 4 lines already present the new line gets number 5. In compound edit the count
            // comes from the compound's sub-items, and the result is null when CompoundItem is
            // null.
            newItem.ConsecutiveNr = RegisterStateViewModel.IsCompoundEdit == false ? (Document.Items.Count + 1) : CompoundItem?.SubItems.Count + 1;

            if (!string.IsNullOrEmpty(description))
            {
                newItem.Description = description;
            }

            if (quantity.HasValue)
            {
                // A null discount percent also passes this test, because null != 0 is true for
                // nullable decimals.
                if (itemDiscountOverAmount != 0 && !fromSelectionEntry)
                {
                    itemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                }
                newItem.Quantity = quantity;
            }

            // A supplied value overrides any price taken from the dialog.
            if (value.HasValue)
            {
                itemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                if (itemDiscountOverAmount != 0 && !fromSelectionEntry)
                {
                    itemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                }
                newItem.ItemPrice = value;
            }

            // Both sources are written after the overrides, replacing the discount source assigned
            // earlier from the item.
            newItem.ItemPriceSource = itemPriceSource;
            newItem.ItemDiscountSource = itemDiscountSource;

            InvoiceCalculationService.CalculateDocumentItem(newItem, calculateFromVAT: true, ParameterLoader.CompoundItemMode);
            RegisterInvoiceItem itemToDisplay = newItem;

            // itemToDisplay is the same object as newItem, so the sub-items are set on newItem.
            var subItems = await GetSubItems(newItem);
            itemToDisplay.SubItems = subItems ?? new List<InvoiceItemDto>();


            // Special handling for compound mode
            if (ParameterLoader.CompoundItemMode == CompoundItemMode.Standard && CompoundItem is not null)
            {
                // In standard compound mode, every line added while a compound item is open has
                // its calculated amounts zeroed before it is saved.
                newItem.BasePrice = 0;
                newItem.BasePriceWithoutVAT = 0;
                newItem.BaseValue = 0;
                newItem.BaseValueWithoutVAT = 0;
                newItem.ItemPrice = 0;
                newItem.Price = 0;
                newItem.PriceWithoutVAT = 0;
                newItem.VATAmount = 0;
                newItem.VATBase = 0;
                newItem.Value = 0;
                newItem.ValueWithoutVAT = 0;
            }

            if (RegisterStateViewModel.IsTechnicalCorrection == false)
            {
                // CompoundId is null outside compound editing.
                AddInvoiceItemCommand cfg = new AddInvoiceItemCommand { InvoiceItemDto = newItem, CompoundId = CompoundItem?.Id };
                var addResult = await SendInScope(cfg);
                if (addResult == null || addResult.Succeeded == false || addResult.Data == null)
                {
                    throw new UserFriendlyException(addResult?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotAddInvoiceItem());
                }
                // After a successful save, the local object is replaced by a mapping of the
                // returned data. Under a technical correction the locally built object is kept.
                newItem = Mapper.Map<RegisterInvoiceItem>(addResult.Data);
                newItem.IsInserting = true;
            }

            if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
            {
                CompoundItem.SubItems.Add(newItem);
            }
            else
            {
                // Outside mobile, a second scroll is scheduled through TaskHelper with a delay
                // argument of 100, in addition to the immediate scroll below.
                if (!MobileHelper.IsMobile)
                    TaskHelper.ExecuteTask(async _ => { OnScrollToItem?.Invoke(this, newItem); }, null, 100, false);
                
                // Adding item to invoice
                UpdateDocumentItems(x => x.Add(newItem));
            }

            AfterItemAddedState = true;

            // The change event fires only during compound edit or for a manually priced line.
            // Other new lines get just the scroll.
            if (RegisterStateViewModel.IsCompoundEdit || itemPriceSource == (int)ItemPriceSourceEnum.ManuallyEntered)
            {
                OnDocumentItemChanged?.Invoke(newItem, this);
            }
            OnScrollToItem?.Invoke(this, newItem);


        }

        // This closing sequence runs after both the merge and the new-line path, but not after an
        // early return or an exception.
        OnInvoiceItemsChangedDelayed();
        RecalculateAllInvoiceItems();
        RegisterNavigationContainer?.RegisterNavigationReadyToEditState?.ShouldRerender = true;

        await (InvoiceLegalPersonDiscountTable?.Refresh() ?? Task.CompletedTask);
        // The draft is saved last, so it includes the recalculated lines.
        await UpdateDraftDocument(document: Document).ConfigureAwait(false);
    }

    /// <summary>
    /// A document line matches an item by its item code, as the delivery note's same-item check
    /// does.
    /// </summary>
    private static bool IsDocumentItemEqual(InvoiceItemDto documentItem, ItemDto item) => documentItem.ItemCode == item.Id;
}
