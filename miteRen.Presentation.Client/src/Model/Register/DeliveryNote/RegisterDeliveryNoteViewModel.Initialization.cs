/*
 * Partial view model logic for a register delivery note, covering three jobs. It saves edited
 * items, and it finds or creates the draft delivery note for the current POS device. It also fills
 * the draft's header fields with suggestions taken from configured defaults, the order book and
 * the legal person. Each suggested field has a companion *Source value recording where its current
 * value came from. CanApplySuggestion compares those sources numerically, so a value set by a
 * higher-ranked source is not overwritten by a lower one. InitializeNewDocument runs the defaults
 * and order book steps in that order. ApplyLegalPersonSuggestions is public and applies legal
 * person values when it is called.
 */
using AutoMapper;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Logger;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>, IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
    /// <summary>
    /// Outside technical correction, the item is persisted through the mediator first. A null or
    /// failed result throws with its error lines, and dest is left untouched. The values are copied
    /// into dest only when the result carries data. In technical correction the command is skipped
    /// entirely and only the draft document is saved.
    /// </summary>
    public override async Task UpdateItem(RegisterDeliveryNoteItem source, RegisterDeliveryNoteItem dest, bool raiseOnInvoiceItemsChanged = true, CancellationToken cancellationToken = default)
    {
        if (!RegisterStateViewModel.IsTechnicalCorrection)
        {
            UpdateDeliveryNoteItemCommand updateDeliveryNoteItemCommand = new UpdateDeliveryNoteItemCommand
            {
                DeliveryNoteItem = source
            };
            Result<DeliveryNoteItemDto> updateDeliveryNoteItemResult = await Mediator.Send(updateDeliveryNoteItemCommand, cancellationToken);
            if (updateDeliveryNoteItemResult == null || !updateDeliveryNoteItemResult.Succeeded)
            {
                throw new UserFriendlyException(updateDeliveryNoteItemResult?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDeliveryNoteItemValues());
            }
            else if (updateDeliveryNoteItemResult.Data != null)
            {
                Mapper.Map(source, dest);
                if (raiseOnInvoiceItemsChanged)
                {
                    // Pass raiseOnInvoiceItemsChanged as false when several items are updated in a
                    // row, so that the items-changed handling is not triggered for each one.
                    await OnDocumentItemsChangedDelayed();
                }
            }
        }
        // This runs on every path that does not throw, including technical correction and a
        // successful result with no data.
        await UpdateDraftDocument(Document).ConfigureAwait(continueOnCapturedContext: false);
    }

    public override Task<List<RegisterDeliveryNote>> GetDraftDocuments()
    {
        // A null or empty document Id is passed on as null, so an empty string never reaches the
        // draft lookup.
        string id = string.IsNullOrEmpty(Document?.Id) ? null : Document?.Id;
        return GetDraftDeliveryNotes(id);
    }

    public override async Task InitializeNewDocument(bool deleteExistingDraft = true, string draftName = null, bool changeState = true, bool afterDelete = false, bool checkConnectedDocuments = true)
    {
        // The editing lock on the previous delivery note is released before the document is
        // replaced.
        await ReleaseDeliveryNoteEditingLock();
        var posDevice = CurrentPosDevice;
        // This cleanup is skipped when called right after a delete. If the drafts are not deleted
        // and the current draft has no name, it is named with draftName. Any exception here is
        // caught and initialization continues.
        if (!afterDelete)
        {
            try
            {
                if (!await DeleteExistingDraftDeliveryNotes(deleteExistingDraft))
                {
                    if (string.IsNullOrEmpty(Document.DraftName))
                    {
                        var updateDraftNameCommand = new UpdateDeliveryNoteDraftNameCommand
                        {
                            Id = Document.Id,
                            DraftName = draftName
                        };
                        await Mediator.Send(updateDraftNameCommand);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // An empty draft already stored for this business premise and electronic device is reused
        // in preference to creating a new one.
        var getEmptyDraftQuery = new GetEmptyDraftDeliveryNotesQuery
        {
            BusinessPremiseID = posDevice.BusinessPremiseID,
            ElectronicDeviceID = posDevice.ElectronicDeviceID
        };
        var existingDrafts = await Mediator.Send(getEmptyDraftQuery);

        if (existingDrafts.Count > 0)
        {
            // Only the first empty draft is used. Its code table objects and suggestions are then
            // rebuilt from its stored ids.
            Document = Mapper.Map<RegisterDeliveryNote>(existingDrafts.FirstOrDefault());
            ApplyInitializedDeliveryNoteDefaults();
        }
        else
        {
            var getWarehouseQuery = new GetWarehouseQuery
            {
                BusinessPremiseId = posDevice.BusinessPremiseID ?? string.Empty,
                ElectronicDeviceID = posDevice.ElectronicDeviceID ?? string.Empty
            };
            var warehouseResult = await Mediator.Send(getWarehouseQuery);
            OrderBookDto orderBook = null;
            WarehouseDto consignmentWarehouse = null;
            // The DefaultOrderBook POS parameter holds an order book Id. The consignment warehouse
            // is matched by warehouse Code against the order book's ConsigmentWarehouseId.
            string param = await PosParameterService.GetParameter("DefaultOrderBook");
            // create new draft delivery note
            if (param != null)
            {
                orderBook = CodeTableCacheService.OrderBooks.FirstOrDefault(f => f.Id.Equals(param));
                if (orderBook != null)
                {
                    // search for orderbook's consignment warehouse
                    consignmentWarehouse = CodeTableCacheService.Warehouses.FirstOrDefault(f => f.Code.Equals(orderBook.ConsigmentWarehouseId));
                }
            }
            // The Id set here is replaced by a fresh UUID in InitializeNewDeliveryNoteHeader,
            // because isNew is true.
            Document = new RegisterDeliveryNote
            {
                Id = GuidHelper.GetUUID(),
                SynchronizationStatus = SynchronizationStatus.FullSync,
                WarehouseId = warehouseResult?.Code ?? string.Empty,
                BusinessPremiseId = posDevice.BusinessPremiseID ?? string.Empty,
                ElectronicDeviceId = posDevice.ElectronicDeviceID ?? string.Empty,
                OrderBook = orderBook,
                OrderBookId = orderBook?.Id ?? string.Empty,
                ConsignmentWarehouseId = consignmentWarehouse?.Code ?? string.Empty,
                ConsignmentWarehouse = consignmentWarehouse
            };
            await InitializeNewDeliveryNoteHeader(Document, true);
            // Defaults are applied a second time here, which changes nothing for the same
            // parameters. The order book suggestions then run on top of them.
            ApplyInitializedDeliveryNoteDefaults();
        }
        var command = new NewDeliveryNoteCommand
        {
            DeliveryNote = Document
        };

        // The new-document command is sent for both a reused draft and a freshly built one. Its
        // Succeeded flag decides the final draft update at the end.
        Result<DeliveryNoteDto> result = await Mediator.Send(command);

        // Subscribers are notified before the state change and the UI refreshes below.
        OnNewDocumentInitialized?.Invoke(this, new EventArgs());

        if (changeState)
        {
            await ExecuteDeliveryNoteInitialized(RegisterInvoiceState.ReadyToEditDraft);
        }

        // The header view model gets the new Document before the header and navigation components
        // refresh, so they show the new draft.
        HeaderViewModel.SetDocument(Document);
        if (RegisterHeader != null)
        {
            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);
        }
        if (RegisterNavigationContainer != null)
        {
            if (
                RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState != null &&
                RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.DeliveryNoteHead != null
                )
            {
                await RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.DeliveryNoteHead.Refresh();
            }
        }

        if (RegisterNavigationContainer != null && RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState != null)
        {
            await RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.Refresh();
        }

        // Customer and shop pickers are cleared so that selections from the previous document do
        // not carry over.
        if (LegalPersonSearch != null)
        {
            await LegalPersonSearch.Clear(false);
        }

        if (ShopAutoComplete != null)
        {
            await ShopAutoComplete.Clear();
        }

        if (result.Succeeded)
        {
            // The draft is written back only if NewDeliveryNoteCommand succeeded.
            await UpdateExistingDraftDocument(Document).ConfigureAwait(continueOnCapturedContext: false);
        }
    }

    /// <summary>
    /// With isNew, the header is reset completely: new Id, empty draft name, next number, Draft
    /// status, current date and year, device ids, cashier, payment defaults and default
    /// suggestions. Without it, only the status is forced back to Draft and the cashier is
    /// reassigned.
    /// </summary>
    private async Task InitializeNewDeliveryNoteHeader(DeliveryNoteDto deliveryNoteDto, bool isNew = true)
    {
        var posDevice = CurrentPosDevice;
        if (isNew)
        {
            deliveryNoteDto.Id = GuidHelper.GetUUID();
            deliveryNoteDto.DraftName = string.Empty;
            deliveryNoteDto.DeliveryNoteNumber = await GetNextDeliveyNoteNumber(true);
            deliveryNoteDto.DocumentStatus = DocumentStatus.Draft;
            deliveryNoteDto.DeliveryNoteDate = DateTime.Now;
            deliveryNoteDto.Year = DateTime.Now.Year;
            deliveryNoteDto.BusinessPremiseId = posDevice.BusinessPremiseID;
            deliveryNoteDto.ElectronicDeviceId = posDevice.ElectronicDeviceID;
            // With no logged-in cashier, CashierId becomes an empty string instead of null.
            deliveryNoteDto.CashierId = LoginService?.CurrentCashier?.Id ?? string.Empty;
            deliveryNoteDto.PaymentInDays = CommonParameters.DefaultPaymentInDays;
            deliveryNoteDto.PaymentMethodType = CommonParameters.DefaultPaymentMethodTypeId;
            ApplyDefaultDeliveryNoteSuggestions(deliveryNoteDto);
        }
        else
        {
            deliveryNoteDto.DocumentStatus = DocumentStatus.Draft;
            deliveryNoteDto.CashierId = LoginService?.CurrentCashier?.Id ?? string.Empty;
        }

        // The issue button's text is refreshed after the header changes.
        if (IssueDeliveryNoteButton != null)
        {
            await IssueDeliveryNoteButton.RefreshButtonText();
        }
    }

    /// <summary>
    /// Resolving code table objects comes first, so the objects match the ids. Defaults are applied
    /// next, and order book suggestions last, so that CanApplySuggestion decides whether the order
    /// book replaces a default.
    /// </summary>
    public void ApplyInitializedDeliveryNoteDefaults()
    {
        if (Document == null)
        {
            return;
        }

        ResolveDeliveryNoteCodeTableObjects(Document);
        ApplyDefaultDeliveryNoteSuggestions(Document);
        ApplyOrderBookSuggestions(Document.OrderBook);
    }

    public void ApplyLegalPersonSuggestions(LegalPersonDto legalPerson)
    {
        if (Document == null)
        {
            return;
        }

        // A null legal person clears only the accounting book group and clerk values that came
        // from a legal person. The accounting book group then falls back to the order book. Price
        // segment and discount group keep their values.
        if (legalPerson == null)
        {
            ApplyAccountingBookGroupFromLegalPerson(null);
            ApplyClerkFromLegalPerson(null);
            return;
        }

        // Legal person values apply only when non-empty and when the current source does not rank
        // above LegalPerson.
        if (!string.IsNullOrEmpty(legalPerson.PriceSegmentId) &&
            CanApplySuggestion(Document.PriceSegmentSource, DeliveryNoteSuggestionSource.LegalPerson))
        {
            Document.PriceSegmentId = legalPerson.PriceSegmentId;
            Document.PriceSegmentSource = DeliveryNoteSuggestionSource.LegalPerson;
        }

        if (!string.IsNullOrEmpty(legalPerson.DiscountGroupId) &&
            CanApplySuggestion(Document.DiscountGroupSource, DeliveryNoteSuggestionSource.LegalPerson))
        {
            Document.DiscountGroup = legalPerson.DiscountGroupId;
            Document.DiscountGroupSource = DeliveryNoteSuggestionSource.LegalPerson;
        }

        ApplyAccountingBookGroupFromLegalPerson(legalPerson);
        ApplyClerkFromLegalPerson(legalPerson);
    }

    public void ApplyOrderBookSuggestions(OrderBookDto orderBook)
    {
        if (Document == null)
        {
            return;
        }

        // A null order book clears only the accounting book group and cost center that came from
        // an order book. Price segment, invoice book and consignment warehouse are left as they
        // are.
        if (orderBook == null)
        {
            ApplyAccountingBookGroupFromOrderBook(null);
            ApplyCostCenterFromOrderBook(null);
            return;
        }

        if (!string.IsNullOrEmpty(orderBook.PriceSegmentId) &&
            CanApplySuggestion(Document.PriceSegmentSource, DeliveryNoteSuggestionSource.OrderBook))
        {
            Document.PriceSegmentId = orderBook.PriceSegmentId;
            Document.PriceSegmentSource = DeliveryNoteSuggestionSource.OrderBook;
        }

        ApplyAccountingBookGroupFromOrderBook(orderBook);
        ApplyCostCenterFromOrderBook(orderBook);

        if (!string.IsNullOrEmpty(orderBook.InvoiceBookId) &&
            CanApplySuggestion(Document.InvoiceBookSource, DeliveryNoteSuggestionSource.OrderBook))
        {
            Document.InvoiceBookId = orderBook.InvoiceBookId;
            Document.InvoiceBookSource = DeliveryNoteSuggestionSource.OrderBook;
        }

        if (!string.IsNullOrEmpty(orderBook.ConsigmentWarehouseId) &&
            CanApplySuggestion(Document.ConsignmentWarehouseSource, DeliveryNoteSuggestionSource.OrderBook))
        {
            Document.ConsignmentWarehouseId = orderBook.ConsigmentWarehouseId;
            // The warehouse object is looked up by Code, matching how the Id is stored. If no
            // warehouse in the cache matches, the object is null while the Id stays set.
            Document.ConsignmentWarehouse = CodeTableCacheService.Warehouses.FirstOrDefault(f => f.Code == orderBook.ConsigmentWarehouseId);
            Document.ConsignmentWarehouseSource = DeliveryNoteSuggestionSource.OrderBook;
        }
    }

    /// <summary>
    /// For the price segment and the discount group, a non-empty default parameter is applied where
    /// the ranking allows. If the parameter is empty and the field's value came from Default, the
    /// field is cleared to None. For example, if the default price segment is removed from the
    /// parameters, a document whose PriceSegmentSource is Default gets an empty PriceSegmentId. A
    /// value from any other source is kept.
    /// </summary>
    private void ApplyDefaultDeliveryNoteSuggestions(DeliveryNoteDto deliveryNote)
    {
        if (deliveryNote == null)
        {
            return;
        }

        var defaultPriceSegmentId = CommonParameters.DefaultDeliveryNotePriceSegmentId ?? string.Empty;
        var defaultDiscountGroupId = CommonParameters.DefaultDeliveryNoteDiscountGroupId ?? string.Empty;

        if (!string.IsNullOrEmpty(defaultPriceSegmentId) &&
            CanApplySuggestion(deliveryNote.PriceSegmentSource, DeliveryNoteSuggestionSource.Default))
        {
            deliveryNote.PriceSegmentId = defaultPriceSegmentId;
            deliveryNote.PriceSegmentSource = DeliveryNoteSuggestionSource.Default;
        }
        else if (string.IsNullOrEmpty(defaultPriceSegmentId) &&
                 deliveryNote.PriceSegmentSource == DeliveryNoteSuggestionSource.Default)
        {
            deliveryNote.PriceSegmentId = string.Empty;
            deliveryNote.PriceSegmentSource = DeliveryNoteSuggestionSource.None;
        }

        if (!string.IsNullOrEmpty(defaultDiscountGroupId) &&
            CanApplySuggestion(deliveryNote.DiscountGroupSource, DeliveryNoteSuggestionSource.Default))
        {
            deliveryNote.DiscountGroup = defaultDiscountGroupId;
            deliveryNote.DiscountGroupSource = DeliveryNoteSuggestionSource.Default;
        }
        else if (string.IsNullOrEmpty(defaultDiscountGroupId) &&
                 deliveryNote.DiscountGroupSource == DeliveryNoteSuggestionSource.Default)
        {
            deliveryNote.DiscountGroup = string.Empty;
            deliveryNote.DiscountGroupSource = DeliveryNoteSuggestionSource.None;
        }
    }

    /// <summary>
    /// Each navigation object is looked up again from the code table cache only when its key
    /// differs from the stored id, so objects that already match are kept. An id not found in the
    /// cache leaves the object null. Null on both sides counts as a match and is skipped.
    /// </summary>
    private void ResolveDeliveryNoteCodeTableObjects(DeliveryNoteDto deliveryNote)
    {
        if (deliveryNote == null)
        {
            return;
        }

        if ((deliveryNote.OrderBook?.Id ?? null) != deliveryNote.OrderBookId)
        {
            deliveryNote.OrderBook = CodeTableCacheService.OrderBooks.FirstOrDefault(f => f.Id == deliveryNote.OrderBookId);
        }

        if ((deliveryNote.Warehouse?.Code ?? null) != deliveryNote.WarehouseId)
        {
            deliveryNote.Warehouse = CodeTableCacheService.Warehouses.FirstOrDefault(f => f.Code == deliveryNote.WarehouseId);
        }

        if ((deliveryNote.ConsignmentWarehouse?.Code ?? null) != deliveryNote.ConsignmentWarehouseId)
        {
            deliveryNote.ConsignmentWarehouse = CodeTableCacheService.Warehouses.FirstOrDefault(f => f.Code == deliveryNote.ConsignmentWarehouseId);
        }

        if ((deliveryNote.AccountingBookGroup?.Id ?? null) != deliveryNote.AccountingBookGroupId)
        {
            deliveryNote.AccountingBookGroup = CodeTableCacheService.AccountingBookGroups.FirstOrDefault(f => f.Id == deliveryNote.AccountingBookGroupId);
        }

        if ((deliveryNote.CostCenter?.Id ?? null) != deliveryNote.CostCenterId)
        {
            deliveryNote.CostCenter = CodeTableCacheService.CostCenters.FirstOrDefault(f => f.Id == deliveryNote.CostCenterId);
        }

        if ((deliveryNote.CostUnit?.Id ?? null) != deliveryNote.CostUnitId)
        {
            deliveryNote.CostUnit = CodeTableCacheService.CostUnits.FirstOrDefault(f => f.Id == deliveryNote.CostUnitId);
        }

        if ((deliveryNote.Clerk?.Id ?? null) != deliveryNote.ClerkId)
        {
            deliveryNote.Clerk = CodeTableCacheService.Clerks.FirstOrDefault(f => f.Id == deliveryNote.ClerkId);
        }

        if ((deliveryNote.Analytic?.Id ?? null) != deliveryNote.AnalyticId)
        {
            deliveryNote.Analytic = CodeTableCacheService.Analytics.FirstOrDefault(f => f.Id == deliveryNote.AnalyticId);
        }

        if ((deliveryNote.PaymentMethodTypeObj?.Id ?? null) != deliveryNote.PaymentMethodType)
        {
            deliveryNote.PaymentMethodTypeObj = CodeTableCacheService.PaymentMethodTypes.FirstOrDefault(f => f.Id == deliveryNote.PaymentMethodType);
        }
    }

    /// <summary>
    /// The ranking uses the enum's numeric values, and an equal source is allowed, so re-applying
    /// from the same source refreshes the value. For example, with current LegalPerson and
    /// suggestion OrderBook, the suggestion applies only if LegalPerson's value is not greater than
    /// OrderBook's.
    /// </summary>
    private static bool CanApplySuggestion(DeliveryNoteSuggestionSource currentSource, DeliveryNoteSuggestionSource suggestionSource)
    {
        return (int)currentSource <= (int)suggestionSource;
    }

    private void ApplyAccountingBookGroupFromLegalPerson(LegalPersonDto legalPerson)
    {
        // A manually chosen accounting book group is never replaced or cleared by suggestions.
        if (Document.AccountingBookGroupSource == DeliveryNoteSuggestionSource.Manual)
        {
            return;
        }
        if (!string.IsNullOrEmpty(legalPerson?.AccountingBookGroupId))
        {
            SetAccountingBookGroup(legalPerson.AccountingBookGroupId, DeliveryNoteSuggestionSource.LegalPerson);
        }
        else
        {
            // Without a legal person group, the order book is tried with the fallback flag. This
            // lets the order book value replace a group previously taken from a legal person, or
            // clear it.
            ApplyAccountingBookGroupFromOrderBook(Document.OrderBook, allowLegalPersonFallback: true);
        }
    }

    private void ApplyAccountingBookGroupFromOrderBook(OrderBookDto orderBook, bool allowLegalPersonFallback = false)
    {
        if (Document.AccountingBookGroupSource == DeliveryNoteSuggestionSource.Manual)
        {
            return;
        }
        // Without the fallback flag, a group that came from a legal person takes priority over the
        // order book.
        if (!allowLegalPersonFallback && Document.AccountingBookGroupSource == DeliveryNoteSuggestionSource.LegalPerson)
        {
            return;
        }
        if (!string.IsNullOrEmpty(orderBook?.AccountingBookGroupId))
        {
            SetAccountingBookGroup(orderBook.AccountingBookGroupId, DeliveryNoteSuggestionSource.OrderBook);
            return;
        }
        // The group is cleared only when the current value came from the source that no longer
        // supplies one. For example, if the source is OrderBook and the order book has no group,
        // the group is cleared. A Default or None source is left untouched.
        if (Document.AccountingBookGroupSource == DeliveryNoteSuggestionSource.OrderBook ||
            (allowLegalPersonFallback && Document.AccountingBookGroupSource == DeliveryNoteSuggestionSource.LegalPerson))
        {
            ClearAccountingBookGroup();
        }
    }

    private void ApplyCostCenterFromOrderBook(OrderBookDto orderBook)
    {
        // The cost center follows the same pattern as the other fields. It is set from the order
        // book when the ranking allows, or cleared to None only when the order book supplies none
        // and the current value came from an order book.
        if (!string.IsNullOrEmpty(orderBook?.CostCenterId) &&
            CanApplySuggestion(Document.CostCenterSource, DeliveryNoteSuggestionSource.OrderBook))
        {
            Document.CostCenterId = orderBook.CostCenterId;
            Document.CostCenter = CodeTableCacheService.CostCenters.FirstOrDefault(f => f.Id == orderBook.CostCenterId);
            Document.CostCenterSource = DeliveryNoteSuggestionSource.OrderBook;
        }
        else if (string.IsNullOrEmpty(orderBook?.CostCenterId) &&
                 Document.CostCenterSource == DeliveryNoteSuggestionSource.OrderBook)
        {
            Document.CostCenterId = string.Empty;
            Document.CostCenter = null;
            Document.CostCenterSource = DeliveryNoteSuggestionSource.None;
        }
    }

    private void ApplyClerkFromLegalPerson(LegalPersonDto legalPerson)
    {
        // The clerk follows the same pattern. It is taken from the legal person when the ranking
        // allows. When the legal person has no clerk, it is cleared only if the current clerk came
        // from a legal person.
        if (!string.IsNullOrEmpty(legalPerson?.ClerkId) &&
            CanApplySuggestion(Document.ClerkSource, DeliveryNoteSuggestionSource.LegalPerson))
        {
            Document.ClerkId = legalPerson.ClerkId;
            Document.Clerk = CodeTableCacheService.Clerks.FirstOrDefault(f => f.Id == legalPerson.ClerkId);
            Document.ClerkSource = DeliveryNoteSuggestionSource.LegalPerson;
        }
        else if (string.IsNullOrEmpty(legalPerson?.ClerkId) &&
                 Document.ClerkSource == DeliveryNoteSuggestionSource.LegalPerson)
        {
            Document.ClerkId = string.Empty;
            Document.Clerk = null;
            Document.ClerkSource = DeliveryNoteSuggestionSource.None;
        }
    }
}
