/*
 * Runs the delivery note register's user-triggered requests against the shared `Document`, its
 * `LastFinishedDocument` and the `DeliveryNoteToQuery` search parameter. Most actions first change
 * the in-memory document, then persist through a `Mediator` command, and then refresh or rebind
 * the register navigation views. Adding an advance goes through validation, a capped amount
 * dialog, and then either a merge into an existing advance or a new one. After that it may move
 * the register from ReadyToEdit back to Start and recalculates every item. Discounts are written
 * by property name through reflection and can optionally be copied onto the items.
 */
using AutoMapper;
using Grpc.Net.Client.Balancer;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Models;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;
using System.Linq;
using System.Reflection;
using System.Text.Json.Serialization.Metadata;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote
{
    public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>
        , IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
    {
        public async Task OpenRegisterRequest()
        {
            // Opens the cash drawer on the printer selected in the default print settings returned
            // by the print service.
            var defaultPrintSettings = await PrintService.GetDefaultSettings("");
            await PrintService.OpenCashDrawer(defaultPrintSettings.SelectedPrinter);
        }

        public async Task<bool> DiscardAllDrafts()
        {
            // Only a non-null, succeeded result whose `Data` is true releases the editing lock and
            // returns true. A null or failed result returns false and leaves the lock in place.
            var result = await Mediator.Send(new DiscardDraftDeliveryNoteCommand { DiscardAll = true });

            if (result != null && result.Succeeded && result.Data)
            {
                await ReleaseDeliveryNoteEditingLock();
                return result.Data;
            }

            return false;
        }

        /// <summary>
        /// Builds a new list of register items from the document's items through the AutoMapper
        /// configuration.
        /// </summary>
        public List<RegisterDeliveryNoteItem> GetDraftDocumentItems(RegisterDeliveryNote document) =>
            Mapper.Map<List<RegisterDeliveryNoteItem>>(document.Items);

        public async Task SetLastFinishedDeliveryNote(DeliveryNoteDto deliveryNote, bool showInfoPanel = true)
        {
            ShowLastFinishedDocumentPanel = showInfoPanel;
            // The panel flag is set before the awaited conversion, so it already holds the new
            // value while the DTO is being converted.
            LastFinishedDocument = await GetFromDto(deliveryNote);
        }

        public async Task AddSelectedAdvanceRequest(AdvanceDto advance)
        {
            // Three guards each show a warning and stop: no legal person, a header marked as an
            // advance document, or an item already carrying this advance's number and year.
            if (Document.LegalPerson == null)
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsLegalPerson());
                return;
            }

            if (HeaderViewModel.IsAdvanceDocument)
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsSale());
                return;
            }

            if (Document.Items.Where(w => w.AdvanceNumber == advance.InternalNumber && w.AdvanceYear == advance.Year).Any())
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsExists());
                return;
            }


            // Caps the advance at what is still unpaid. For example, Available 100, TotalPayment
            // 80 and existing usings of 30 give min(100, 50) = 50. Null values count as 0.
            decimal avail = Math.Min((advance.Available ?? 0), (Document.TotalPayment ?? 0)
                              - Document.Advances.Sum(s => s.Using ?? 0));
            AdvanceDto copiedAdvance = new AdvanceDto()
            {
                AdvanceId = GuidHelper.GetUUID(),
                InternalNumber = advance.InternalNumber,
                Year = advance.Year,
                Available = (avail),
            };
            // `avail` is passed both directly and as the copy's `Available`. The dialog's `Item2`
            // is taken as the amount to use, and zero or less leaves without any change.
            var dialogResult = await PosDialogService.GetItemPriceDialog(copiedAdvance.ItemCode, Loc.GetItemsTypesAdvance()
                , avail, 0, copiedAdvance.Available, 2);
            var Using = dialogResult.Item2;

            if (Using > 0)
            {
                copiedAdvance.Using = Using;
                // An advance already on the document with the same internal number and year is
                // merged with the new one instead of being added twice.
                var existingAdvance = Document.Advances.FirstOrDefault(f => f.InternalNumber.Equals(copiedAdvance.InternalNumber)
                    && f.Year == copiedAdvance.Year

);

                if (existingAdvance != null)
                {
                    // The usage is raised before the edit command. If the command reports failure,
                    // the added amount is subtracted again and the errors are thrown. A null
                    // result counts as success.
                    existingAdvance.Using = (existingAdvance.Using ?? 0) + (copiedAdvance.Using ?? 0);
                    var advanceEditResult = await Mediator.Send(new EditDeliveryNoteAdvanceCommand()
                    {
                        Id = Document.Id,
                        Advance = existingAdvance
                    });
                    if (advanceEditResult != null && !advanceEditResult.Succeeded)
                    {
                        existingAdvance.Using -= copiedAdvance.Using ?? 0;
                        throw new UserFriendlyException(advanceEditResult.ErrorLines, advanceEditResult.ErrorLines);
                    }
                }
                else
                {
                    // A new advance joins `Document.Advances` only after the add command did not
                    // fail, and its id is replaced by the returned `Data` (null when there was no
                    // result).
                    var addAdvanceResult = await Mediator.Send(new AddAdvanceToDeliveryNoteCommand()
                    {
                        Id = Document.Id,
                        Advance = copiedAdvance
                    });
                    if (addAdvanceResult != null && !addAdvanceResult.Succeeded)
                    {
                        throw new UserFriendlyException(addAdvanceResult.ErrorLines, addAdvanceResult.ErrorLines);
                    }
                    copiedAdvance.AdvanceId = addAdvanceResult?.Data;
                    Document.Advances.Add(copiedAdvance);
                }

                // Rebinds the advances view of the ready-to-edit state so it shows the changed
                // list.
                RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.DeliveryNoteAdvances?.Rebind();
            }
            else
            {
                return;
            }
            // When the register is in ReadyToEdit, the finished-note info panel's new action runs
            // if the panel exists, and the state returns to Start before all items are
            // recalculated.
            if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.ReadyToEdit)
            {
                if (RegisterLastDeliveryNoteFinishedInfo != null)
                    await RegisterLastDeliveryNoteFinishedInfo.OnNewClicked();
                await GoToState(RegisterInvoiceState.Start);

            }
            await RecalculateAllDeliveryNoteItems();
        }

        public override async Task RemoveLastItem()
        {
            // The draft is updated even when there was no item to remove.
            RegisterDeliveryNoteItem? lastItem = (RegisterDeliveryNoteItem?)Document.Items.LastOrDefault();
            if (lastItem != null)
            {
                await RemoveItem(lastItem);
            }
            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }

        public async Task ShowDiscountDialog(string fieldName)
        {
            // `fieldName` must name a public property of `RegisterDeliveryNote` whose value parses
            // as a decimal. An unknown name or an unparsable value does nothing, and a null value
            // counts as 0.
            PropertyInfo? property = typeof(RegisterDeliveryNote).GetProperty(fieldName);

            if (property != null)
            {
                if (decimal.TryParse(property.GetValue(Document)?.ToString() ?? "0", out decimal currentValue))
                {
                    var selectedDiscount = await PosDialogService.GetDiscountDialog(currentValue);
                    if (selectedDiscount.HasValue)
                    {
                        // The chosen discount is written and persisted before the user is asked
                        // whether to copy it onto the items.
                        property.SetValue(Document, selectedDiscount.Value);

                        await Mediator.Send(new UpdateDeliveryNoteCommand() { DeliveryNote = Document });

                        await Task.Delay(500);
                        var response = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextWarning(), Loc.GetDeliveryNotesDeliveryNoteDiscountSetItems(), dialogOptions: opt => opt.EnterConfirms = true);

                        if (response == true)
                        {
                            // Only items whose `Type` is neither "B" nor "V" get the new discount
                            // percent. Totals are then recalculated and the ready-to-edit view
                            // refreshed.
                            foreach (var item in Document.Items.Where(f => f.Type != "B" && f.Type != "V"))
                            {
                                item.DiscountPercent = selectedDiscount.Value;
                            }

                            await RecalculateAllDeliveryNoteItems();
                            await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
                        }
                    }
                }
            }
        }

        public async Task ClearLastFinishedDeliveryNote()
        {
            // Notifies the customer display first, then drops the finished note and clears the
            // info panel with an empty callback.
            CustomerDisplayNewDeliveryNoteRequested?.Invoke();

            LastFinishedDocument = null;

            if (RegisterLastDeliveryNoteFinishedInfo != null)
            {
                await RegisterLastDeliveryNoteFinishedInfo.ClearLastFinishedDeliveryNote(() => { });
            }

            if (RegisterNavigationContainer != null &&
                RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState != null)
            {
                // The rerender flag and the `Refresh` below are both skipped when the container or
                // its ready-to-edit state is null.
                RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
            }

            await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ?? Task.CompletedTask);
        }

        public override Task<bool> RecalculateAllItems(CancellationToken cancellationToken = default)
        {
            // Delegates to the delivery note specific recalculation with the same cancellation
            // token.
            return RecalculateAllDeliveryNoteItems(cancellationToken);
        }

        public override Dictionary<string, decimal> GetLastUsedInventory()
        {
            // Sums quantities per item code, with null quantities counting as 0. For example, A×2,
            // A×3 and B×null give {A: 5, B: 0}. With no finished note, the result is an empty
            // dictionary.
            return LastFinishedDocument?.Items.GroupBy(d => d.ItemCode)
                   .ToDictionary(d => d.Key, d => d.Sum(i => i.Quantity ?? 0))
                   ?? new Dictionary<string, decimal>();
        }

        public override void OnAdvancesDisplayed()
        {
            // The flag is set only when a legal person is present.
            Document.LegalPerson?.HasDisplayedAdvances = true;
        }

        /// <summary>
        /// Identifies an editing lock by backend id and year, and compares two locks by value
        /// because it is a record.
        /// </summary>
        private sealed record DeliveryNoteEditingLock(string BackendId, int Year);

        /// <summary>
        /// Stores the document query for the delivery note.
        /// </summary>
        /// <param name="deliveryNote">The delivery note to query.</param>
        public void SetDeliveryNoteToQuery(RegisterDeliveryNote deliveryNote)
        {
            // Passing null clears any stored query.
            if (deliveryNote == null)
            {
                DeliveryNoteToQuery = null;
                return;
            }

            // The note's number goes into the search parameter's `InvoiceNumber`, next to premise,
            // device and year.
            DeliveryNoteToQuery = new SelectedDocumentSearchParam
            {
                BusinessPremiseId = deliveryNote.BusinessPremiseId,
                ElectronicDeviceId = deliveryNote.ElectronicDeviceId,
                InvoiceNumber = deliveryNote.DeliveryNoteNumber,
                Year = deliveryNote.Year
            };

            return;
        }

        /// <summary>
        /// Stores the query parameters used to find unsynchronized delivery notes.
        /// </summary>
        public void SetUnsynchronizedDeliveryNoteToQuery()
        {
            // Replaces any note-specific query with one that carries only the unsynchronized flag.
            DeliveryNoteToQuery = new SelectedDocumentSearchParam
            {
                Unsynchronized = true
            };

            return;
        }
    }
}
