/*
 * Routes a scanned or typed code into the invoice register as one of four things: a quantity for
 * the first document item, an item to add, a partner to set, or text for the item search. When the
 * register is ready to edit, the raw value is matched against item supplier codes and partner
 * codes. Otherwise only scanner input is matched, and it is matched by EAN. In both paths, the
 * number of matching cached items and partners picks the outcome, and a mixed or multiple match
 * opens a selection.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Model.Register;
using System.Text.Json;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    /// <summary>
    /// The ready-to-edit path uses scannerResult.Value, while the other path uses EANValue and
    /// requires IsScanner; AfterItemAddedState is read and reset here.
    /// </summary>
    public override async Task ExecuteScannerQuery(ScannerResult scannerResult, string ShortcutKeyValue)
    {
        if (RegisterStateViewModel.IsReadyToEdit)
        {
            // Right after an item was added, a non-empty value is taken as a quantity for the
            // first document item rather than as a new code.
            if (AfterItemAddedState && !string.IsNullOrEmpty(scannerResult.Value))
            {
                var firstDocumentItem = GetFirstDocumentItem();
                // With no first item or in the storno-selected state, no dialog is shown and
                // AfterItemAddedState stays set.
                if (firstDocumentItem != null && RegisterStateViewModel.RegisterState != Core.Application.Client.Common.RegisterInvoiceState.StornoSelected)
                {
                    Logger.AddToLog("EAN scan", "Quantity " + scannerResult.Value, LogType.Info);
                    // The dialog opens prefilled with the scanned value; because this branch
                    // requires Value to be non-empty, the ShortcutKeyValue fallback is not reached
                    // here.
                    var ret = await PosDialogService.GetQuantityDialog(firstDocumentItem.Name, 0.0m, CommonParameters.QuantityNumberOfDecimals, !string.IsNullOrEmpty(scannerResult.Value) ? scannerResult.Value : ShortcutKeyValue ?? "", false);

                    if (ret.confirmed == true)
                        {
                        // A confirmed dialog that returns no value sets the quantity to 0.
                        await SetQuantity(firstDocumentItem, ret.value ?? new decimal(0), true);
                        await Task.Delay(50);
                        await OnInvoiceItemsChangedDelayed();
                    }

                    // Reset whether the dialog was confirmed or cancelled, so the next scan is
                    // handled as a code again.
                    AfterItemAddedState = false;
                }
            }

            else if (!string.IsNullOrEmpty(scannerResult.Value))
            {
                var legalPersonSearchResultPage = await GetLegalPersonByCode(scannerResult.Value);
                Logger.AddToLog("EAN scan", $"Legal persons found: {legalPersonSearchResultPage.Count}", LogType.Info);
                // Items are found by supplier id here rather than by EAN, and their item codes are
                // then matched against cached item Ids.
                var itemEanList = GetItemsBySupplierId(scannerResult.Value);
                var itemCodes = itemEanList.Select(s => s.ItemCode).ToArray();
                
                var filteredItems = CodeTableCacheService.Items
                    .Where(x => itemCodes.Contains(x.Id))
                    .ToList();

                // Exactly one item and no partner adds that item directly, passing the first
                // lookup entry along with it.
                if (filteredItems.Count == 1 && legalPersonSearchResultPage.Count == 0)
                {
                    await AddSelectedItemRequest(filteredItems.First(), itemEanList.FirstOrDefault());
                    await ClearLastPrintedInvoice();
                    // The null-coalescing to Task.CompletedTask keeps the await from failing when
                    // the search component is null.
                    if (!string.IsNullOrEmpty(ItemSearch?.Value))
                        await (ItemSearch?.ClearValue() ?? Task.CompletedTask);
                }
                else if (filteredItems.Count == 0 && legalPersonSearchResultPage.Count == 1)
                {
                    // Exactly one partner and no item sets that partner on the document.
                    await (LegalPersonSearch?.SetPartner(legalPersonSearchResultPage.First(), false, true) ?? Task.CompletedTask);
                    await ClearLastPrintedInvoice();
                    if (!string.IsNullOrEmpty(ItemSearch?.Value))
                        await (ItemSearch?.ClearValue() ?? Task.CompletedTask);
                }
                else if (filteredItems.Count > 1 && legalPersonSearchResultPage.Count == 0)
                {
                    SelectItemOrLegalPerson(filteredItems, legalPersonSearchResultPage);
                }
                else if (filteredItems.Count > 0 && legalPersonSearchResultPage.Count > 0)
                {
                    // Matches on both sides, for example 1 item and 1 partner, are left to the
                    // user to choose.
                    SelectItemOrLegalPerson(filteredItems, legalPersonSearchResultPage);
                }
                else
                {
                    // Reached when nothing matches, or when no item but several partners match
                    // (for example 0 items and 2 partners); the EAN text is put into the item
                    // search.
                    await (ItemSearch?.SetValueAsync(scannerResult.EANValue) ?? Task.CompletedTask);
                }
            }
        }
        else if (scannerResult.IsScanner && !string.IsNullOrEmpty(scannerResult.EANValue))
        {
            // Outside edit mode, only scanner input carrying an EAN gets here.
            Logger.AddToLog("EAN scan", "EAN " + scannerResult.EANValue, LogType.Info);
            var itemEanList = await GetItemsByEAN(scannerResult.EANValue);
            
            Logger.AddToLog("EAN scan", $"Items found: {itemEanList.Count}", LogType.Info);
            
            var legalPersonSearchResultPage = await GetLegalPersonByCode(scannerResult.EANValue);
            Logger.AddToLog("EAN scan", $"Legal persons found: {legalPersonSearchResultPage.Count}", LogType.Info);
            var itemCodes = itemEanList.Select(s => s.ItemCode).ToArray();

            // Distinct drops equal cache entries, so the counts below reflect distinct items.
            var filteredItems = CodeTableCacheService.Items
                .Where(x => itemCodes.Contains(x.Id))
                .Distinct()
                .ToList();

            if (filteredItems.Count == 1 && legalPersonSearchResultPage.Count == 0)
            {
                await AddSelectedItemRequest(filteredItems.First(), itemEanList.FirstOrDefault());
                await ClearLastPrintedInvoice();

                if (!string.IsNullOrEmpty(ItemSearch?.Value))
                    await (ItemSearch?.ClearValue() ?? Task.CompletedTask);
            }

            else if (filteredItems.Count == 0 && legalPersonSearchResultPage.Count == 1)
            {
                await (LegalPersonSearch?.SetPartner(legalPersonSearchResultPage.First(), false, true) ?? Task.CompletedTask);
                await ClearLastPrintedInvoice();

                if (!string.IsNullOrEmpty(ItemSearch?.Value))
                    await (ItemSearch?.ClearValue() ?? Task.CompletedTask);
            }

            else if (filteredItems.Count > 1 && legalPersonSearchResultPage.Count == 0)
            {
                SelectItemOrLegalPerson(filteredItems, legalPersonSearchResultPage);
            }

            else if (filteredItems.Count > 0 && legalPersonSearchResultPage.Count > 0)
            {
                SelectItemOrLegalPerson(filteredItems, legalPersonSearchResultPage);
            }

            else
            {
                // Same fallback as the edit-mode path: the unmatched or partner-only code goes
                // into the item search.
                await (ItemSearch?.SetValueAsync(scannerResult.EANValue) ?? Task.CompletedTask);
            }
        }
    }
}
