using AutoMapper;

using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote
{
    /// <summary>
    /// ViewModel for Delivery Note register operations
    /// Implements IDraftDocumentService for draft document persistence
    /// </summary>
    public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote,
        RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>,
        IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
    {
        #region + MODEL +

        /// <summary>
        /// Sets the AccountingBookGroup using only the ID value from an autocomplete item.
        /// This ensures we only copy the ID value and preserve relevant data.
        /// </summary>
        /// <param name="accountingBookGroupId">The ID of the accounting book group</param>
        /// <param name="source">The source of the suggestion</param>
        private void SetAccountingBookGroup(string accountingBookGroupId, DeliveryNoteSuggestionSource source)
        {
            // Only set the ID value and preserve existing data
            Document.AccountingBookGroupId = accountingBookGroupId;

            // Find the accounting book group in the cache for reference
            Document.AccountingBookGroup = CodeTableCacheService.AccountingBookGroups
                .FirstOrDefault(f => f.Id == accountingBookGroupId);

            // The ID is stored even when the cache holds no matching group, leaving
            // AccountingBookGroup null while AccountingBookGroupId is set.
            Document.AccountingBookGroupSource = source;

            SelectedAccountingBookGroup = accountingBookGroupId;
        }

        /// <summary>
        /// Clears the AccountingBookGroup data from the delivery note.
        /// </summary>
        private void ClearAccountingBookGroup()
        {
            Document.AccountingBookGroupId = string.Empty;
            Document.AccountingBookGroup = null;
            // Clearing also resets the source to NNAIReqeust, so a later suggestion is treated as
            // coming from that source rather than the previous one.
            Document.AccountingBookGroupSource = DeliveryNoteSuggestionSource.None;
            SelectedAccountingBookGroup = string.Empty;
        }

        private async Task<List<RegisterDeliveryNote>> GetDraftDeliveryNotes(string currentDeliveryNoteId)
        {
            // Get draft delivery notes
            var draftCommand = new GetDraftDeliveryNotesQuery
            {
                CurrentDeliveryNoteId = currentDeliveryNoteId,
                BusinessPremiseID = CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = CurrentPosDevice.ElectronicDeviceID
            };

            var draftDeliveryNotes = await Mediator.Send(draftCommand);
            // Any failure, a null result or null data yields an empty list rather than null, so
            // callers can enumerate without a null check.
            if (draftDeliveryNotes is not null && draftDeliveryNotes.Succeeded && draftDeliveryNotes.Data is not null)
            {
                return Mapper.Map<List<RegisterDeliveryNote>>(draftDeliveryNotes.Data);
            }

            return [];
        }

        /// <summary>
        /// Implements IDraftDocumentService.GetDraftDocument
        /// Retrieves a draft document by ID and maps it to RegisterDeliveryNote
        /// </summary>
        public async Task<RegisterDeliveryNote> GetDraftDocument(string documentId, bool lastDraft = false,
            bool emptyDraft = false)
        {
            var draftCommand = new GetDraftDeliveryNoteQuery { Id = documentId, LastDraft = lastDraft };

            var draftDeliveryNote = await Mediator.Send(draftCommand);
            // Returns null when the draft is missing or the query fails; callers must handle null.
            if (draftDeliveryNote is not null && draftDeliveryNote.Succeeded && draftDeliveryNote.Data is not null)
            {
                return Mapper.Map<RegisterDeliveryNote>(draftDeliveryNote.Data);
            }

            return null;
        }

        public async Task InitializeFromDto(DeliveryNoteDto deliveryNote)
        {
            if (deliveryNote is not null)
            {
                Document = await GetFromDto(deliveryNote);
            }
        }

        #endregion
        private Task<RegisterDeliveryNote> GetFromDto(DeliveryNoteDto deliveryNote)
        {
            // Map the DeliveryNoteDto to RegisterDeliveryNote
            // If no DeliveryNoteDto is given, return an empty RegisterDeliveryNote
            RegisterDeliveryNote registerDeliveryNote = new RegisterDeliveryNote();

            if (deliveryNote is not null)
            {
                registerDeliveryNote = Mapper.Map<RegisterDeliveryNote>(deliveryNote);

                //Clear Delivery Note items before adding new items
                registerDeliveryNote.Items.Clear();

                // Items are re-added in ConsecutiveNr order, so the note's item list follows the
                // stored sequence whatever order the DTO held them in.
                foreach (var item in deliveryNote.Items.OrderBy(o => o.ConsecutiveNr))
                {
                    RegisterDeliveryNoteItem map = Mapper.Map<RegisterDeliveryNoteItem>(item);
                    // Set DeliveryNoteId for the item so subitems can inherit it when they are loaded
                    map.DeliveryNoteId = deliveryNote.Id;

                    // Handle composite items where the parent has zero prices but subitems have prices
                    // This can happen when composite items are loaded from drafts with stale data
                    // Recalculate the parent prices from the subitems when subitems exist and compound item mode is not off
                    if (map.SubItems.Any() && CommonParameters.CompoundItemMode != CompoundItemMode.CompoundItemOff)
                    {
                        // A composite parent's stored prices are replaced by the sum of its
                        // components, for example subitems priced 2.50 and 1.20 give the parent
                        // 3.70. This runs only when subitems exist and compound item mode is not
                        // off, so a parent with no components keeps its mapped prices.
                        map.ItemPrice = map.SubItems.Sum(s => s.ItemPrice);
                        map.Price = map.SubItems.Sum(s => s.Price);
                        map.PriceWithoutVAT = map.SubItems.Sum(s => s.PriceWithoutVAT);
                        map.BasePrice = map.SubItems.Sum(s => s.BasePrice);
                        map.BasePriceWithoutVAT = map.SubItems.Sum(s => s.BasePriceWithoutVAT);
                        map.DefaultPrice = map.SubItems.Sum(s => s.DefaultPrice);
                        map.Value = map.SubItems.Sum(s => s.Value);
                        map.ValueWithoutVAT = map.SubItems.Sum(s => s.ValueWithoutVAT);
                        map.BaseValue = map.SubItems.Sum(s => s.BaseValue);
                        map.BaseValueWithoutVAT = map.SubItems.Sum(s => s.BaseValueWithoutVAT);
                    }

                    registerDeliveryNote.Items.Add(map);
                }
            }

            // Initialize legal person from customer data
            if (!string.IsNullOrEmpty(registerDeliveryNote.CustomerId))
            {
                // The legal person is built only when a customer id is present; otherwise it keeps
                // whatever the mapping produced.
                registerDeliveryNote.LegalPerson = Mapper.Map<LegalPersonDto>(registerDeliveryNote);
            }

            return Task.FromResult(registerDeliveryNote);
        }
        private async Task<bool> DeleteExistingDraftDeliveryNotes(bool deleteExistingDraft)
        {
            if (deleteExistingDraft && Document is not null)
            {
                // Discards the draft of the current Document, not an arbitrary id, and reports
                // true whether or not the discard succeeded.
                await DiscardDraftDocument(Document.Id);

                return true;
            }

            return false;
        }

        public override async Task<bool> DiscardDraftDocument(string documentId, bool clearComponents = true,
            bool changeState = true)
        {
            DiscardDraftDeliveryNoteCommand discardCommand = new DiscardDraftDeliveryNoteCommand { Id = documentId };
            
            var result = await Mediator.Send(discardCommand);
            if (result is not null && result.Succeeded && result.Data)
            {
                if (Document.Id.Equals(documentId))
                {
                    // The editing lock is released only when the discarded draft is the document
                    // currently shown, and only if a lock is active for its backend number and
                    // year.
                    if (IsActiveDeliveryNoteEditingLock(Document.DeliveryNoteBackendNumber, Document.Year))
                    {
                        await ReleaseDeliveryNoteEditingLock();
                    }

                    if (RegisterDraftDocuments != null)
                        await RegisterDraftDocuments.DeleteDraft(Document);
                    // Reloads an empty draft in place of the discarded one; deleteExistingDraft is
                    // false so this reload does not trigger another discard.
                    await InitializeFromDraftDocument(documentId, changeState: changeState, deleteExistingDraft: false, emptyDraft: true);

                    if (clearComponents)
                    {
                        if (LegalPersonSearch is not null)
                            await LegalPersonSearch.Clear(invokeOnClear: true, onChangeTrigger: false);
                    }
                }

                // Returns true here; a failed or null result, or a false Data flag, leaves the
                // document untouched and returns false.
                return result.Data;
            }

            return false;
        }
        public async Task<bool> DiscardChanges(string documentId)
        {
            var discardCommand = new DiscardDraftDeliveryNoteCommand { Id = documentId };

            // The discard result is ignored; the lock release, component clearing and
            // reinitialization happen even if the command failed, and the method always returns
            // true.
            var result = await Mediator.Send(discardCommand);

            // Release the delivery note editing lock if it is active for the current document
            if (IsActiveDeliveryNoteEditingLock(Document.DeliveryNoteBackendNumber, Document.Year))
            {
                await ReleaseDeliveryNoteEditingLock();
            }

            if (LegalPersonSearch is not null)
                await LegalPersonSearch.Clear(invokeOnClear: true, onChangeTrigger: true);

            if (ShopAutoComplete is not null)
                await ShopAutoComplete.Clear();

            // An empty id loads a fresh draft after the edits are thrown away.
            await InitializeFromDraftDocument("", changeState: true, deleteExistingDraft: false);

            // Ensure navigation state reflects that editing was discarded
            if (RegisterNavigationContainer is not null)
                await RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.Refresh();

            if (RegisterHeader is not null)
                await RegisterHeader.Refresh();

            return true;
        }
        private async Task ExecuteDeliveryNoteInitialized(RegisterInvoiceState State = RegisterInvoiceState.Initialized)
        {
            // The state change is skipped when the register is already Initialized, but the
            // items-changed event is always raised so listeners refresh.
            if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.Initialized)
            {
                await GoToState(State, true);
            }

            RaiseOnDocumentItemsChangedEvent();
        }
        public async Task<int> GetNextDeliveyNoteNumber(bool includeDraft = false)
        {
            var deliveryNoteNumberQuery = new GetDeliveryNoteNumberQuery
            {
                Year = DateTime.Now.Year,
                BusinessPremiseID = CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = CurrentPosDevice.ElectronicDeviceID,
                IncludeDraft = includeDraft
            };

            var result = await Mediator.Send(deliveryNoteNumberQuery);

            if (result is not null && result.Succeeded && result.Data is not null)
            {
                var deliveryNoteNumberDto = result.Data;


                if (deliveryNoteNumberDto is not null)
                {
                    return deliveryNoteNumberDto.NextDeliveryNoteNumber;
                }
            }

            // Not allowed to have 0 (reserved) nor N (proforma) on the fiscalization of Delivery Note
            return 1;
        }
        public async Task<List<DeliveryNoteItemDto>> GetSubItems(RegisterDeliveryNoteItem item)
        {
            var resultSubItems = new List<DeliveryNoteItemDto>();

            // Only items of type "N" are expanded; any other type returns an empty list without
            // querying.
            if (item.Type.Equals("N"))
            {
                // Call the query to get subItems of article (component articles)
                var composedItemsQuery = new GetDeliveryNoteComponentItemsQuery { Item = item };

                var subItemsResult = await Mediator.Send(composedItemsQuery);

                if (subItemsResult is not null && subItemsResult.Data is not null)
                {
                    var consecutiveNumber = 1;
                    await foreach (var r in subItemsResult.Data)
                    {
                        // Set Document context for correct VAT calculation
                        DeliveryNoteCalculationService.CalculateDocumentItem(r, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                        // Component numbering starts at 1 for each call and is independent of the
                        // parent's own ConsecutiveNr.
                        r.ConsecutiveNr = consecutiveNumber++;
                        if (ParameterLoader.CompoundItemMode == CompoundItemMode.CompoundItemOff)
                        {
                            // With compound item mode off, components keep their rows and
                            // numbering but carry no monetary amounts, so only the parent line
                            // contributes to the document totals.
                            r.BasePrice = 0m;
                            r.BasePriceWithoutVAT = 0m;
                            r.BaseValue = 0m;
                            r.BaseValueWithoutVAT = 0m;

                            r.ItemPrice = 0m;
                            r.Price = 0m;
                            r.PriceWithoutVAT = 0m;
                            r.VATAmount = 0m;
                            r.VATBase = 0m;
                            r.Value = 0m;
                            r.ValueWithoutVAT = 0m;
                        }
                        resultSubItems.Add(r);
                    }
                }
            }

            return resultSubItems;
        }
        public Task<bool> RecalculateAllDeliveryNoteItems(CancellationToken cancellationToken = default)
        {
            // Check cancellation token first
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromResult(false);
            }
            
            // Cancellation is checked once before delegating; a token cancelled later is left to
            // the overload to observe.
            return RecalculateAllDeliveryNoteItems(Document, cancellationToken);
        }
    }
}
