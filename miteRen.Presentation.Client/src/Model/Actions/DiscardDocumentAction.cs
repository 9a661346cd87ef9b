/*
 * Handles the command that throws away the document open in the register, for either an invoice or
 * a delivery-note view model. OnBeforeExecute enables it only when someone is logged in, the
 * header's discard menu item is enabled and no technical correction is running. OnExecute asks the
 * user to confirm through a dialog, discards the document and, if that succeeds, initializes a
 * fresh document on the same view model. Draft delivery notes are deleted as drafts. Non-draft
 * delivery notes get a separate yes/no prompt, and their unsaved changes are discarded instead.
 * Exceptions from any step are caught and dropped.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Actions
{
    public class DiscardDocumentAction : PosAction
    {
        public DiscardDocumentAction(IPosAction action) : base(action)
        {
        }

        public override Task<bool> OnBeforeExecute(object context)
        {
            if (context is RegisterInvoiceViewModel invoiceViewModel)
            {
                // For invoices, a locked invoice payment also keeps the action disabled.
                if (invoiceViewModel is not null &&
                    RegisterStateViewModel.RegisterState != Core.Application.Client.Common.RegisterInvoiceState.NotLoggedIn &&
                    invoiceViewModel.HeaderViewModel.IsMenuItemDiscardDocumentEnabled &&
                    !invoiceViewModel.InvoicePaymentLocked &&
                    !RegisterStateViewModel.IsTechnicalCorrection)
                {
                    return Task.FromResult(true);
                }
            }
            else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
            {
                // Delivery notes use the same checks without the payment-lock condition.
                if (deliveryNoteViewModel is not null &&
                    RegisterStateViewModel.RegisterState != Core.Application.Client.Common.RegisterInvoiceState.NotLoggedIn &&
                    deliveryNoteViewModel.HeaderViewModel.IsMenuItemDiscardDocumentEnabled &&
                    !RegisterStateViewModel.IsTechnicalCorrection)
                {
                    return Task.FromResult(true);
                }
            }

            return Task.FromResult(false);
        }

        public override async Task OnExecute(object context)
        {
            try
            {
                if (context is RegisterInvoiceViewModel invoiceViewModel)
                {
                    try
                    {
                        // Blocks item insertion while the prompt and the discard are in progress.
                        // The finally block turns it back on even if a dialog or discard call
                        // throws.
                        invoiceViewModel.AllowItemInsert = false;

                        if (invoiceViewModel is not null)
                        {
                            var draftName = invoiceViewModel?.Document?.DraftName;
                            // A draft with no name is labelled in the prompt by its FURS number
                            // for the view model's country. If that is also null, an empty string
                            // is passed.
                            if (string.IsNullOrEmpty(draftName))
                            {
                                draftName = invoiceViewModel.Document.GetFURSNumber(invoiceViewModel.Country);
                            }

                            var canClearDocument = await invoiceViewModel.PosDialogService.GetDiscardCurrentDocumentPromptDialog(Common.Enumerations.DocumentType.Invoice, draftName ?? "");

                            if (canClearDocument)
                            {
                                // Clears the legal-person search before the draft is removed. If
                                // the search component is null, a completed task is awaited
                                // instead.
                                await (invoiceViewModel.LegalPersonSearch?.Clear(true, false) ?? Task.CompletedTask);
                                // Discards by document Id, or by an empty string when there is no
                                // document. A new document is initialized only when the discard
                                // reports success.
                                var deleteResult = await invoiceViewModel.DiscardDraftDocument(invoiceViewModel?.Document?.Id ?? string.Empty, true, false);

                                if (deleteResult)
                                {
                                    await invoiceViewModel.InitializeNewDocument(true, null, true, true);
                                }
                            }
                        }
                    }
                    finally
                    {
                        invoiceViewModel.AllowItemInsert = true;
                    }
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    if (deliveryNoteViewModel is not null)
                    {
                        // Only documents in Draft status are deleted outright. Any other status
                        // goes to the discard-changes prompt in the else branch.
                        if (deliveryNoteViewModel?.Document?.DocumentStatus == Common.Enumerations.DocumentStatus.Draft)
                        {
                            var draftName = deliveryNoteViewModel?.Document?.DraftName;
                            if (string.IsNullOrEmpty(draftName))
                            {
                                // Unnamed delivery-note drafts are labelled by their document
                                // number instead of a FURS number.
                                draftName = deliveryNoteViewModel.Document.DocumentNumber;
                            }

                            var canClearDocument = await deliveryNoteViewModel.PosDialogService.GetDiscardCurrentDocumentPromptDialog(Common.Enumerations.DocumentType.DeliveryNote, draftName ?? "");

                            if (canClearDocument)
                            {
                                await (deliveryNoteViewModel.LegalPersonSearch?.Clear(false, false) ?? Task.CompletedTask);
                                // The shop picker is cleared only when it is the ShopDto
                                // auto-complete control. Any other value, including null, is left
                                // alone.
                                if (deliveryNoteViewModel.ShopAutoComplete is Common.UI.Shared.Components.Controls.SAutoComplete<Common.DTOs.ShopDto> shopAutoComplete)
                                {
                                    await shopAutoComplete.Clear();
                                }
                                var deleteResult = await deliveryNoteViewModel.DiscardDraftDocument(deliveryNoteViewModel?.Document?.Id ?? string.Empty, true, true);

                                if (deleteResult)
                                {
                                    await deliveryNoteViewModel.InitializeNewDocument(true, null, true, true);
                                }
                            }
                        }
                        else
                        {
                            // Non-draft delivery note: a yes/no confirmation with a primary Yes
                            // button, a 300px dialog width and Enter mapped to confirm.
                            var result = await deliveryNoteViewModel.DialogService.ShowYesNoMessageBox(deliveryNoteViewModel.CommonLoc.GetCommonTextConfirmation(),
                              new MarkupString(deliveryNoteViewModel.Loc.GetDeliveryNotesDeliveryNoteDiscardChangesQuestion(deliveryNoteViewModel.Document.DraftName)),
                              (btnYes) =>
                              {
                                  btnYes.ButtonType = Common.UI.Services.Dialog.Model.SDialogButtonType.Primary;
                              },
                              null,
                              null,
                              (dialog) =>
                              {
                                  dialog.Width = "300px";
                                  dialog.EnterConfirms = true;
                              });

                            // The dialog returns a nullable bool, so closing it without an answer
                            // counts as a refusal. Only an explicit Yes continues.
                            if (result is not null && result == true)
                            {
                                var discarded = await deliveryNoteViewModel.DiscardChanges(deliveryNoteViewModel.Document.Id);

                                if (discarded)
                                {
                                    if (deliveryNoteViewModel.RegisterNavigationContainer is RegisterNavigationContainer registerNavigationContainer)
                                    {
                                        // Flags the ready-to-edit delivery-note navigation state
                                        // for re-rendering before the new document is set up, so
                                        // that view is redrawn after the reset.
                                        registerNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
                                    }
                                    // Unlike the draft branch, the last argument here is false.
                                    await deliveryNoteViewModel.InitializeNewDocument(true, null, true, false);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
