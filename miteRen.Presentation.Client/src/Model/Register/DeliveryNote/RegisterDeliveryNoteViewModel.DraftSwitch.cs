using System.Reactive;
using System.Text.Json;
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Services;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel :
    RegisterBaseItemViewModel<
        RegisterDeliveryNote,
        RegisterDeliveryNoteItem,
        RegisterHeaderDeliveryNoteViewModel>,
    IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
    /// <summary>
    /// Loads a draft by id, or the last or an empty one, and refreshes the screen from it. Returns
    /// false and changes nothing when no draft is found.
    /// </summary>
    public async Task<bool> SwitchDraft(string? documentId,
        bool lastDraft = false,
        bool emptyDraft = false,
        bool clearLastIssued = false)
    {
        // Need Set Initial Value For PosDevice that come From Base ViewModel
        _ = this.CurrentPosDevice;
      

        // The draft must be loaded before any header or item refresh, since those read the current
        // document.
        var deliveryNote = await this.GetDraftDocument(documentId, lastDraft, emptyDraft);
        if (deliveryNote == null) return false;
        await this.InitializeFromDto(deliveryNote);
        
        // The header is refreshed here and again below once the ready-to-edit state exists, so it
        // also reflects the document set on the header view model.
        await this.RefreshDeliveryNoteHeader();
        if (clearLastIssued) await this.ClearLastFinishedDeliveryNote();

        if (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState != null)
        {
            this.HeaderViewModel.SetDocument(this.Document);
            await this.RefreshDeliveryNoteHeader();

            // The partner is set from the loaded document; absent search or navigation components
            // are skipped.
            await (this.LegalPersonSearch?.SetPartner(this.Document.ToLegalPersonDto(), false, true) ?? Task.CompletedTask);
            this.GetDocumentItems();

            await (this.RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ??
                   Task.CompletedTask);
        }

        this.RegisterDeliveryNoteItems?.RecalculateData();

        if (this.IssueDeliveryNoteButton is not null) await this.IssueDeliveryNoteButton.RefreshButtonText();

        // The advance flag is copied after items are loaded so it reflects the new draft's items.
        this.HeaderViewModel.IsAdvanceDocument = this.IsAdvanceDocument;
        return true;
    }

    /// <summary>
    /// Loads a draft through SwitchDraft. When none is found a new delivery note is started, and
    /// deleteExistingDraft tells whether the current draft is deleted first.
    /// </summary>
    public override Task<bool> InitializeFromDraftDocument(string documentId, bool lastDraft = false, bool changeState = true, bool clearLastIssued = false, bool emptyDraft = false)
        => InitializeFromDraftDocument(documentId, lastDraft, changeState, clearLastIssued, emptyDraft, deleteExistingDraft: true);

    public async Task<bool> InitializeFromDraftDocument(string documentId, bool lastDraft = false, bool changeState = true, bool clearLastIssued = false, bool emptyDraft = false, bool deleteExistingDraft = true)
    {
        if (!await SwitchDraft(documentId, lastDraft, emptyDraft, clearLastIssued))
        {
            await InitializeNewDocument(deleteExistingDraft, changeState: changeState);
            return false;
        }

        if (changeState)
            await GoToState(RegisterInvoiceState.ReadyToCreateDeliveryNote, true);

        return true;
    }

#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel_QuantityAndDiscount // other version, written against another model (item Cardinal: exists nowhere); no caller uses it: the build takes RemoveItem from RegisterDeliveryNoteViewModel.QuantityAndDiscount.cs
    /// <summary>
    /// Removes an item from the draft. Unless in technical correction, the server must confirm
    /// first; a failed or false result throws and leaves the draft unchanged.
    /// </summary>
    public async Task RemoveItemProcessingAsync(RegisterDeliveryNoteItem item)
    {
            // Nothing is removed or confirmed when the cardinal is in neither the document items
            // nor the open compound item's sub-items.
            if (this.Document.Items.Any(d => d.Cardinal == item.Cardinal) ||
                (this.CompoundItem != null && this.CompoundItem.SubItems.Any(d => d.Cardinal == item.Cardinal)))
            {
                if (!RegisterStateViewModel.IsTechnicalCorrection)
                {
                    var resultService = await this.Mediator.Send(new RemoveDeliveryNoteItemCommand
                        { DeliveryNote = item });

                    // A null result, a failure, or Data other than true all count as refusal.
                    if (resultService is not { Succeeded: true, Data: true })
                        throw new UserFriendlyException(resultService?.ErrorLines ?? string.Empty,
                            this.Loc.GetExceptionCannotUpdateInvoiceItem());
                }
            

            // Items are matched by Cardinal, so every item sharing that cardinal goes, not only
            // the passed instance.
            this.Document.Items.RemoveAll(d => d.Cardinal == item.Cardinal);

            if (RegisterStateViewModel.IsCompoundEdit && this.CompoundItem != null)
            {
                var compoundItem = this.CompoundItem.SubItems.FirstOrDefault(d => d.Cardinal == item.Cardinal);
                if (compoundItem != null)
                    this.CompoundItem.SubItems.Remove(compoundItem);
            }

            this.HeaderViewModel.IsAdvanceDocument = this.IsAdvanceDocument;
                
                // Recalculation runs in the background and is not awaited, so totals may update
                // after the header refresh and the save below.
                _ = TaskHelper.ExecuteTask(cancellationToken => this.Recalculate(cancellationToken), this.RecalculateWrapper,
                    delayMilliseconds: 0);
            }

            this.OnDocumentItemChanged?.Invoke(item, this);

            this.RegisterNavigationContainer
                ?.RegisterNavigationReadyToEditDeliveryNoteState
                ?.ShouldRerender = true;


            var refreshHeaderTask = this.RegisterHeader?.Refresh() ?? Task.CompletedTask;

            await refreshHeaderTask;

            // Only an emptied draft offers a discard; declining keeps the empty draft, which is
            // still saved below.
            if (this.Document.Items.Count == 0)
            {
                if (await this.PosDialogService.GetDiscardCurrentDocumentPromptDialog(
                        DocumentType.CreditNote, this.Document.DraftName))
                {
                    // When the discard fails, an error box is shown and the current draft stays
                    // open.
                    if (await this.DiscardDraftDocument(this.Document.Id, true, true))
                    {
                        await this.InitializeNewDocument();
                    }
                    else
                    {
                        await this.DialogService.ShowMessageBox(
                            this.CommonLoc.GetCommonTextError(),
                            this.Loc.GetInvoicesInvoiceDiscardError());
                    }
                }
            }

            this.OnDocumentItemsChangedDelayed();

            // Saving happens last, after a discard may already have replaced the document, so the
            // current document is the one saved.
            await this.UpdateDraftDocument(this.Document)
                .ConfigureAwait(false);
        
    }
#endif
}
