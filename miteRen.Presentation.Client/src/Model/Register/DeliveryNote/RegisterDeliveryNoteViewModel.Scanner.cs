using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote
{
    public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>, IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
    {

    #region Utility Input processing

    /// <summary>
    /// Routes a scan by register state: in delivery-note state, a scan right after an item was
    /// added sets that item's quantity; otherwise the value is matched against items and partners.
    /// Outside that state only real scanner input with a non-empty EAN is handled.
    /// </summary>
    public override async Task ExecuteScannerQuery(ScannerResult scannerResult, string? ShortcutKeyValue)
    {
        if (RegisterStateViewModel.IsDeliveryNoteState)
        {
            //QUANTITY 
            if (AfterItemAddedState && !string.IsNullOrEmpty(scannerResult.Value))
            {

                // The quantity goes to the first document item. Nothing is changed while the
                // register is in the cashing state, but the after-add flag is still cleared.
                RegisterDeliveryNoteItem? documentItem = GetFirstDocumentItem();
                if (documentItem != null && RegisterStateViewModel.RegisterState != RegisterInvoiceState.CashingDoc)
                {
                    Logger.AddToLog("EAN scan", $"Quantity {scannerResult.Value}", LogType.Info);
                    decimal defaultQuantity = 0.1m;
                    (bool result, decimal? quantity) inputQuantity = await PosDialogService.GetQuantityDialog(documentItem.Name, defaultQuantity, CommonParameters.QuantityNumberOfDecimals, string.IsNullOrEmpty(scannerResult.Value) ? ShortcutKeyValue ?? "" : scannerResult.Value, false);

                    // A cancelled dialog leaves the quantity unchanged. A confirmed dialog with no
                    // value falls back to 1.
                    if (inputQuantity.result)
                    {
                        await SetQuantity(documentItem, inputQuantity.quantity ?? 1, true);
                        // The short delay runs before the delayed change notification so that the
                        // quantity update is applied first.
                        await Task.Delay(50);
                        await OnDocumentItemsChangedDelayed();
                    }
                }
                // Resetting the flag makes only the first scan after an add count as a quantity.
                // Later scans go back to lookup.
                AfterItemAddedState = false;
            }
            else if (!string.IsNullOrEmpty(scannerResult.Value) && scannerResult.Value.Length >= 3)
            {
                // Values shorter than 3 characters are never looked up in this branch.
                var legalPerson = await GetLegalPersonByCode(scannerResult.Value);
                Logger.AddToLog("EAN scan", $"Legal persons found: {legalPerson.Count}", LogType.Info);
                var filterResult = GetItemsBySupplierId(scannerResult.Value);
                // Supplier-code hits are mapped to cached items by item code. Hits whose code is
                // missing from the cache drop out, so the count can be lower than the lookup
                // count.
                var filterItems = CodeTableCacheService.Items.Where(x =>  filterResult.Select(s=>s.ItemCode).ToArray().Contains(x.Id)).ToList();
                // Only an unambiguous single item with no partner match is added directly. The
                // scanned supplier record is passed along with it.
                if (filterItems.Count == 1 && legalPerson.Count == 0)
                {
                    await AddSelectedItemRequest(filterItems.First(), filterResult.FirstOrDefault());
                    if (!string.IsNullOrEmpty(ItemSearch?.Value))
                    {
                        await ItemSearch.ClearValue();
                    }

                }
                else if (filterItems.Count == 0 && legalPerson.Count == 1)
                {
                    await (LegalPersonSearch?.SetPartner(legalPerson.FirstOrDefault(), false, true) ?? Task.CompletedTask);
                    if (!string.IsNullOrEmpty(ItemSearch?.Value))
                    {
                        await ItemSearch.ClearValue();
                    }
                }
                else if (filterItems.Count > 1 && legalPerson.Count == 0)
                {
                    // Several items, or no match at all, open the selection list instead of
                    // guessing.
                    SelectItemOrLegalPerson(filterItems, legalPerson);
                }
                else if (filterItems.Count == 0 && legalPerson.Count == 0)
                {
                    SelectItemOrLegalPerson(filterItems, legalPerson);
                }
                else
                {
                    // A mix of item and partner matches is left for the user by putting the
                    // scanned EAN into the item search box.
                    await (ItemSearch?.SetValueAsync(scannerResult.EANValue) ?? Task.CompletedTask);
                }
            }
        }
        else if (scannerResult.IsScanner && !string.IsNullOrEmpty(scannerResult.EANValue)) //scanner
        {

            Logger.AddToLog("EAN scan", $"EAN {scannerResult.EANValue}", LogType.Info);
            var itemList = await GetItemsByEAN(scannerResult.EANValue);
            var itemCodeList = itemList.ToArray();
            Logger.AddToLog("EAN scan", $"Items found: {itemCodeList.Count()}", LogType.Info);
            var legalPerson = await GetLegalPersonByCode(scannerResult.EANValue);
            Logger.AddToLog("EAN scan", $"Legal persons found: {legalPerson.Count}", LogType.Info);
            var ids = itemList.Select(s => s.ItemCode).ToArray();
            // Cache items are filtered by the codes from the EAN lookup, so duplicate lookup rows
            // for one code collapse into a single item.
            var items = CodeTableCacheService.Items.Where(x => ids.Contains(x.Id)).ToList();
            // Scenario a - ItemCode and Supplier Code not found - > open Select Dialog with filter = scannerResult.EANValue
            if (items.Count == 1 && legalPerson.Count == 0)
            {
                await AddSelectedItemRequest(items.First(), itemCodeList.FirstOrDefault());
                if (!string.IsNullOrEmpty(ItemSearch?.Value))
                {
                    await ItemSearch.ClearValue();
                }

            }
            else if (items.Count == 0 && legalPerson.Count == 1)
            {
                await (LegalPersonSearch?.SetPartner(legalPerson.FirstOrDefault(), false, true) ?? Task.CompletedTask);
                if (!string.IsNullOrEmpty(ItemSearch?.Value))
                {
                    await ItemSearch.ClearValue();
                }
            }
            else if (items.Count > 1 && legalPerson.Count == 0)
            {
                SelectItemOrLegalPerson(items, legalPerson);
            }
            else if (items.Count == 0 && legalPerson.Count == 0)
            {
                SelectItemOrLegalPerson(items, legalPerson);
            }
            else
            {
                await (ItemSearch?.SetValueAsync(scannerResult.EANValue) ?? Task.CompletedTask);
            }

        }
    }
    #endregion
    #region IDraftDocumentService implementation

#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel_DraftSwitch // other version, written against another IDraftDocumentService (no PrepareNewDraftDocument, no PrepareDocument): the build takes SwitchDraft from RegisterDeliveryNoteViewModel.DraftSwitch.cs
    /// <summary>
    /// The loaded document is discarded here. Callers only learn whether preparation succeeded.
    /// </summary>
    async Task<bool> IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>.PrepareNewDraftDocument(string documentId, bool lastDraft, bool emptyDraft, bool clearLastIssued)
    {
        // Step 1: Try to load document
        var (result, document) = await PrepareDocument(documentId, lastDraft, emptyDraft, clearLastIssued);
        return result;

    }
#endif

    #endregion


}
}
