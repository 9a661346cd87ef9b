/*
 * Drives a Blazor delivery-note register: it loads pages of delivery notes for a grid, tracks the
 * selected note and raises callbacks to the parent. It also runs the copy-print, A4-print and
 * email flows, each of which asks the user to confirm first. The component shares `ViewModel` with
 * its parent, which holds the selected accounting book group, a one-shot query filter and the
 * print container. Data loads go through `OnLoadData`, which reads `SearchQuery` and the view
 * model's pending query. Print flows end by triggering a delivery-note synchronization command,
 * notifying the parent and reloading the list.
 */
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Email;
using miteRen.Presentation.Client.Shared.Components.Print;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    public partial class DeliveryNoteContainer
    {
        [Inject]
        private IToastService ToastService { get; set; } = null!;

        [Inject]
        private IMediator Mediator { get; set; } = null!;

        [Inject]
        private EmailService EmailService { get; set; } = null!;

        [Inject]
        private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = null!;

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = null!;

        [Inject]
        private ICodeTableCacheService CodeTableCacheService { get; set; } = null!;
        [Inject]
        private IPosPrintService PrintService { get; set; } = null!;

        [Inject]
        private ILogger Logger { get; set; } = null!;

        /// <summary>
        /// Used only for the print and email error message boxes; the confirmation and content
        /// dialogs go through `DialogService` instead.
        /// </summary>
        [Inject]
        private IDialogProxyService PrintDialogService { get; set; } = null!;

        [Inject]
        private ISDialogService DialogService { get; set; } = null!;

        [Parameter]
        public bool ShowPreview { get; set; }

        [Parameter]
        public bool FillAvailableHeight { get; set; }

        [Parameter]
        public EventCallback<DeliveryNoteDto> OnDeliveryNoteSelected { get; set; }
        [Parameter]
        public EventCallback<DeliveryNoteDto> OnDeliveryNoteEdited { get; set; }

        [Parameter]
        public EventCallback<DeliveryNoteDto> OnDeliveryNotePrinted { get; set; }

        [Parameter]
        public EventCallback<string> AccountingBookGroupChanged { get; set; }

        /// <summary>
        /// Cascaded from an ancestor and assumed present: `OnInitialized`, `PrintCont` and every
        /// print flow dereference it without a null check.
        /// </summary>
        [CascadingParameter]
        public RegisterDeliveryNoteViewModel ViewModel { get; set; } = null!;

        /// <summary>
        /// Null until the view model has a print container, and `PrintDeliveryNote` does nothing in
        /// that case.
        /// </summary>
        public PrintContainer? PrintCont => this.ViewModel.PrintContainer;

        /// <summary>
        /// Set from the caller's selection-dialog flag just before printing, and cleared at the
        /// start of each print flow and on every selection.
        /// </summary>
        private bool ForceShowPrintDialog { get; set; } = false;
        public DeliveryNoteDto? SelectedDeliveryNote { get; set; }
        /// <summary>
        /// Cleared to null at the start of each print flow and on every selection.
        /// </summary>
        public DeliveryNoteDto? DeliveryNoteToPrint { get; set; }

        private string SearchQuery { get; set; } = string.Empty;
        /// <summary>
        /// Holds the last scanned code; `OnLoadData` clears it whenever the search query is empty.
        /// </summary>
        private string ScannedQuery { get; set; } = string.Empty;

        /// <summary>
        /// Reused across grid reads so that later pages update its fields in place; `OnLoadData`
        /// replaces it only when it has no enumerable yet.
        /// </summary>
        private DeliveryNoteListModel DeliveryNoteListModel = new DeliveryNoteListModel();

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Defaults the filter to the first cached accounting book group's id, or null when the
            // cache holds none.
            this.ViewModel.SelectedAccountingBookGroup = this.CodeTableCacheService.AccountingBookGroups.FirstOrDefault()?.Id;
        }

        public async Task ScanRecieved(string scan)
        {
            // Yields briefly before storing the scan; `InvokeAsync` then re-renders on the
            // renderer's context, since a scan may arrive from outside it.
            await Task.Delay(5);
            this.ScannedQuery = scan;
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Stores the new group before reloading so that the next `OnLoadData` reads it, then
        /// forwards the value to the parent's callback.
        /// </summary>
        private Task OnAccountingBookGroupChanged(string accountingBookGroup)
        {
            ViewModel.SelectedAccountingBookGroup = accountingBookGroup;
            this.DeliveryNoteList?.ReloadData();
            return this.AccountingBookGroupChanged.InvokeAsync(accountingBookGroup);
        }

        /// <summary>
        /// The argument is only checked for null here; `PrintDeliveryNote` prints the component's
        /// own `SelectedDeliveryNote` property, which this parameter shadows.
        /// </summary>
        private async Task OnPrintCopy(DeliveryNoteDto SelectedDeliveryNote, bool selectionDialog = false)
        {
            // Failure and success callbacks are handed down to the print container; on success a
            // synchronization command is sent through the mediator.
            Func<Task> onPrintingFailed = () => this.PrintDialogService.ShowMessageBox(this.Loc.GetDeliveryNotesPrintError(), this.Loc.GetDeliveryNotesPrintErrorMessage());
            Func<Task> onPrintingFinished = () => Mediator.Send(new SynchronizationDeliveryNoteTriggerCommand());

            this.DeliveryNoteToPrint = null;
            this.ForceShowPrintDialog = false;


            if (SelectedDeliveryNote != null)
            {


                // When the parameters ask for a copy reason, a `DocumentCopy` dialog collects it;
                // otherwise a plain yes/no question is asked.
                if (this.ViewModel.ParameterLoader.AskPrintCopyReason)
                {
                    var returnData = await DialogService.Show<DocumentCopy>(Loc.GetDeliveryNotesPrintTitle(), o =>
                    {
                        o.AddCancelButton();
                        string confirmText = Loc.GetDeliveryNotesPrintCopy();
                        // The F9 hint is appended only on non-mobile devices, where a keyboard
                        // shortcut can apply.
                        if (!MobileHelper.IsMobile)
                        {
                            confirmText += " (F9)";
                        }
                        o.AddPrimaryFooterButton(btn =>
                        {
                            btn.Text = confirmText;
                            btn.Submit = true;
                        }); o.MinWidth = "650px";
                        o.EnterConfirms = true;
                    }).Result;

                    // A null result, a missing button or Cancel all end the flow without printing;
                    // any other button prints, with the dialog's data as the reason when present.
                    if (returnData?.BtnId != null && returnData.BtnId.ButtonId != SDialogButtonId.Cancel)
                    {
                        if (returnData.Data != null)
                        {
                            string printReason = returnData.Data.ToString();
                            await this.PrintDeliveryNote(onPrintingFinished, onPrintingFailed, selectionDialog, printReason);
                        }
                        else
                        {
                            await this.PrintDeliveryNote(onPrintingFinished, onPrintingFailed, selectionDialog);
                        }
                    }
                }
                else
                {


                    // Only an explicit true answer prints, so a closed dialog (null) or No skips
                    // it.
                    if (await DialogService.ShowYesNoMessageBox(this.Loc.GetDeliveryNotesPrintTitle(), new MarkupString(this.Loc.GetDeliveryNotesPrintQuestionDeliveryNote()), dialogOptions: opt =>
                    {
                        opt.EnterConfirms = true;
                    }) == true)
                    {
                        await this.PrintDeliveryNote(onPrintingFinished, onPrintingFailed, selectionDialog);
                    }
                }
            }
        }
        public void ReloadData()
        {
            this.DeliveryNoteList?.ReloadData();
        }

        /// <summary>
        /// Needs both a selected note and a print container; if either is missing, nothing happens
        /// and neither callback runs.
        /// </summary>
        private async Task PrintDeliveryNote(Func<Task> onPrintingFinished, Func<Task> onPrintingFailed, bool forceDialog = false, string printReason = "", string printerId = "")
        {
            if (this.SelectedDeliveryNote != null && this.PrintCont != null)
            {
                // Captured before any await so that the success callback reports the note that was
                // printed, even if the selection changes meanwhile.
                DeliveryNoteDto deliveryNote = this.SelectedDeliveryNote;

                // Runs only when printing succeeds: it first triggers synchronization, then raises
                // `OnDeliveryNotePrinted` and reloads the list on the renderer's context.
                async Task print()
                {
                    await onPrintingFinished();
                    await this.InvokeAsync(async () =>
                    {
                        await this.OnDeliveryNotePrinted.InvokeAsync(deliveryNote);
                        this.ReloadData();
                    });
                }

                // Re-rendering before the print call lets the markup pick up the force-dialog flag
                // while the container prints.
                this.ForceShowPrintDialog = forceDialog;
                await InvokeAsync(() => StateHasChanged());

                // `printerId` and `printReason` default to empty strings when the caller gives
                // neither.
                await this.PrintCont.PrintDeliveryNote(deliveryNote, print, onPrintingFailed, printerId, printReason, forceDialog);

            }
        }

        /// <summary>
        /// Uses the same confirmation steps as `OnPrintCopy`. Unlike it, this method reloads the
        /// list and raises `OnDeliveryNotePrinted` with the argument whenever that argument is
        /// non-null, even if the user cancelled.
        /// </summary>
        private async Task OnPrintCopyToPdf(DeliveryNoteDto SelectedDeliveryNote, bool selectionDialog = false)
        {
            this.DeliveryNoteToPrint = null;
            this.ForceShowPrintDialog = false;

            if (SelectedDeliveryNote != null)
            {


                if (this.ViewModel.ParameterLoader.AskPrintCopyReason)
                {
                    var returnData = await DialogService.Show<DocumentCopy>(Loc.GetDeliveryNotesPrintTitle(), o =>
                    {
                        o.AddCancelButton();
                        string confirmText = Loc.GetDeliveryNotesPrintCopy();
                        if (!MobileHelper.IsMobile)
                        {
                            confirmText += " (F9)";
                        }
                        o.AddPrimaryFooterButton(btn =>
                        {
                            btn.Text = confirmText;
                            btn.Submit = true;
                        });                       o.MinWidth = "650px";
                        o.EnterConfirms = true;
                    }).Result;

                    if (returnData?.BtnId != null && returnData.BtnId.ButtonId != SDialogButtonId.Cancel)
                    {
                        if (returnData.Data != null)
                        {
                            string printReason = returnData.Data.ToString();
                            await this.PrintDeliveryNoteToPdf(selectionDialog, printReason);
                        }
                        else
                        {
                            await this.PrintDeliveryNoteToPdf(selectionDialog);
                        }
                    }
                }
                else
                {


                    if (await DialogService.ShowYesNoMessageBox(this.Loc.GetDeliveryNotesPrintTitle(), new MarkupString(this.Loc.GetDeliveryNotesPrintQuestionDeliveryNote()), dialogOptions: opt =>
                    {
                        opt.EnterConfirms = true;
                    }) == true)
                    {
                        await this.PrintDeliveryNoteToPdf(selectionDialog);
                    }
                }
                this.ReloadData();
                await OnDeliveryNotePrinted.InvokeAsync(SelectedDeliveryNote);

            }


        }

        private Task PrintDeliveryNoteToPdf(bool forceDialog = false, string printerId = "", string printReason = "")
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Upper-cases the query, so "ab12" is searched as "AB12", then reloads the grid so that
        /// `OnLoadData` uses it.
        /// </summary>
        private void OnSearch(string searchQuery)
        {
            this.SearchQuery = searchQuery.ToUpper();
            this.DeliveryNoteList?.ReloadData();
        }
        /// <summary>
        /// With a copy reason required, this follows the `OnPrintCopy` path and no printer is
        /// chosen. Otherwise a `PrintA4ConfirmDialogContent` dialog asks for confirmation and
        /// supplies the printer id.
        /// </summary>
        private async Task OnPrintCopyA4(DeliveryNoteDto SelectedDeliveryNote, bool selectionDialog = false)
        {
            Func<Task> onPrintingFailed = () => this.PrintDialogService.ShowMessageBox(this.Loc.GetDeliveryNotesPrintError(), this.Loc.GetDeliveryNotesPrintErrorMessage());
            Func<Task> onPrintingFinished = () => Mediator.Send(new SynchronizationDeliveryNoteTriggerCommand());


            this.DeliveryNoteToPrint = null;
            this.ForceShowPrintDialog = false;

            if (SelectedDeliveryNote != null)
            {
                if (this.ViewModel.ParameterLoader.AskPrintCopyReason)
                {
                    var returnData = await DialogService.Show<DocumentCopy>(Loc.GetDeliveryNotesPrintTitle(), o =>
                    {
                        o.AddCancelButton();
                        string confirmText = Loc.GetDeliveryNotesPrintCopy();
                        if (!MobileHelper.IsMobile)
                        {
                            confirmText += " (F9)";
                        }
                        o.AddPrimaryFooterButton(btn =>
                        {
                            btn.Text = confirmText;
                            btn.Submit = true;
                        });
                        o.MinWidth = "650px";
                        o.EnterConfirms = true;
                    }).Result;

                    if (returnData?.BtnId != null && returnData.BtnId.ButtonId != SDialogButtonId.Cancel)
                    {
                        if (returnData.Data != null)
                        {
                            string printReason = returnData.Data.ToString();
                            await this.PrintDeliveryNote(onPrintingFinished, onPrintingFailed, selectionDialog, printReason);
                        }
                        else
                        {
                            await this.PrintDeliveryNote(onPrintingFinished, onPrintingFailed, selectionDialog);
                        }
                    }
                }
                else
                {
                    var returnData = await DialogService.Show<PrintA4ConfirmDialogContent>(Loc.GetDeliveryNotesPrintTitle(), opt =>
                    {
                        opt.AddYesNoButton();
                        opt.EnterConfirms = true;
                        opt.Width = "500px";

                    })
                    .Result;

                    // Only the Yes button prints here; the dialog's data becomes the printer id,
                    // or an empty string when it is null.
                    if (returnData?.BtnId != null && returnData.BtnId.ButtonId == SDialogButtonId.Yes)
                    {
                        await this.PrintDeliveryNote(onPrintingFinished, onPrintingFailed, selectionDialog, printerId: returnData.Data?.ToString() ?? string.Empty);
                    }
                }
            }
        }

        private async Task OnSendEmail(DeliveryNoteDto SelectedDeliveryNote, bool A4 = false)
        {
            // Passed to `EmailService` for use around OAuth sign-in. It shows a continue/cancel
            // box on the renderer's context and returns false when the answer is null or Cancel.
            Func<Task<bool>> OAuthDialog = async () =>
            {
                bool success = false;
                await this.InvokeAsync(async () =>
                {
                    var answer = await this.DialogService.ShowMessageBox(
                       this.Loc.GetEmailAuthentication(),
                       this.Loc.GetEmailAfterOAuth(),
                       this.CommonLoc.GetButtonsbtnContinue(),
                       null,
                       this.CommonLoc.GetButtonsbtnCancel()
                   );

                    success = answer.GetValueOrDefault();

                });
                return success;
            };
            var result = await DialogService.Show<EmailDialogContent>(Loc.GetEmailSendEmail(), param =>
            {
                // With a null note the dialog opens without parameters.
                if (SelectedDeliveryNote != null)
                {
                    param.Add(nameof(EmailDialogContent.DeliveryNote), SelectedDeliveryNote);
                    param.Add(nameof(EmailDialogContent.A4), A4);
                    param.Add(nameof(EmailDialogContent.Country), ViewModel.Country);
                }
            }, opt =>
            {
                opt.AddConfirmCancelButton();
                opt.MinWidth = "750px";
                opt.MaxWidth = "750px";
                opt.MinHeight = "500px";
            }).Result;

            // Sends only when the user confirmed and the dialog returned data, which is cast to
            // `EmailModel`.
            if (result != null && result.HasConfirmed == true && result.Data is not null)
            {
                var email = (EmailModel)result.Data;
                
                var succeeded = await EmailService.SendEmail(email, OAuthDialog, onSuccess, onError);
                // A false result from `SendEmail` shows an error box, separate from the toast
                // raised by `onError`.
                if (!succeeded)
                {
                    await PrintDialogService.ShowMessageBox(Loc.GetDeliveryNotesPrintError(), Loc.GetDeliveryNotesPrintEmailError());
                }
            }

            // Local `async void` callbacks for `EmailService`; each marshals its toast onto the
            // renderer's context with `InvokeAsync`.
            async void onSuccess()
            {
                await this.InvokeAsync(() =>
                {
                    ToastService.Success(this.Loc.GetEmailSent());
                });
            }

            // Logs the message under the "Email" category before showing it in an error toast
            // after the localized prefix.
            async void onError(string message)
            {
                this.Logger.AddToLog("Email", message, LogType.Error);
                await this.InvokeAsync(() =>
                {
                    ToastService.Error(this.Loc.GetEmailErrorSending() + ": " + message);
                });
            }

           
        }
        /// <summary>
        /// Clears the pending print state on every selection, including a null one, before
        /// notifying the parent.
        /// </summary>
        private async Task DeliveryNoteSelected(DeliveryNoteDto dto)
        {
            this.SelectedDeliveryNote = dto;
            this.DeliveryNoteToPrint = null;
            this.ForceShowPrintDialog = false;

            if (this.ShowPreview && dto != null)
            {
                var settings = await this.PrintService.GetDefaultSettings();
                var report = settings.SelectedReport;

                


                await InvokeAsync(() => StateHasChanged());
            }

            // Raised even when `dto` is null, so the parent also sees deselection.
            await OnDeliveryNoteSelected.InvokeAsync(dto);
        }

        /// <summary>
        /// Grid read handler. For example, page 3 with page size 20 gives offset (3 - 1) * 20 = 40,
        /// so rows 41 to 60 are requested.
        /// </summary>
        private async Task<DeliveryNoteListModel> OnLoadData(GridReadEventArgs args)
        {
            int pageSize = args.Request.PageSize;
            int elementOffset = (args.Request.Page - 1) * args.Request.PageSize;


            // Once a model exists, its three fields are overwritten in place, and a null page
            // result leaves the previous page's data unchanged.
            if (this.DeliveryNoteListModel?.DeliveryNotesEnumerable != null)
            {
                var deliveryNotes = await this.ViewModel.GetPagedDeliveryNotes(this.SearchQuery, pageSize, elementOffset, this.ViewModel.DeliveryNoteToQuery?.Unsynchronized ?? false);

               
                if (deliveryNotes != null)
                {
                    this.DeliveryNoteListModel.DeliveryNotesQueryable = deliveryNotes.DeliveryNotesQueryable;
                    this.DeliveryNoteListModel.DeliveryNotesEnumerable = deliveryNotes.DeliveryNotesEnumerable;
                    this.DeliveryNoteListModel.Total = deliveryNotes.Total;
                }
            }
            else
            {
                // On the first load the result replaces the model outright, so a null result
                // leaves the model null until a later load.
                var result = await this.ViewModel.GetPagedDeliveryNotes(this.SearchQuery, pageSize, elementOffset, this.ViewModel.DeliveryNoteToQuery?.Unsynchronized ?? false);
                this.DeliveryNoteListModel = result;
            }

            // An empty search also clears the scanned code, so a stale scan does not persist after
            // the search box is emptied.
            if (this.SearchQuery == "")
            {
                ScannedQuery = "";
            }



            // When the model is null the grid's `Data` and `Total` are left unset.
            if (this.DeliveryNoteListModel != null)
            {
                args.Data = this.DeliveryNoteListModel.DeliveryNotesEnumerable;
                args.Total = this.DeliveryNoteListModel.Total;
            }

            // The view model's query filter is consumed by one load: it is cleared after each
            // read, so its unsynchronized flag applies only to this request.
            this.ViewModel.SetDeliveryNoteToQuery(null);

            // Falls back to an empty model with total 0, so callers never receive null.
            return this.DeliveryNoteListModel ?? new DeliveryNoteListModel() { DeliveryNotesEnumerable = [], Total = 0 };
        }

        /// <summary>
        /// Sets the note that the print flows act on without raising `OnDeliveryNoteSelected` or
        /// clearing print state.
        /// </summary>
        public void SetDeliveryNote(DeliveryNoteDto deliveryNote)
        {
            this.SelectedDeliveryNote = deliveryNote;
        }

        /// <summary>
        /// Changes the unsynchronized flag only when the view model has a pending query object; the
        /// list is reloaded either way.
        /// </summary>
        private Task OnSynchronizedChanged(bool value)
        {
            this.ViewModel?.DeliveryNoteToQuery?.SetUnsynchronized(value);
            this.DeliveryNoteList?.ReloadData();

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Completes immediately when the list component is not yet available.
        /// </summary>
        public Task SelectFirstDeliveryNote()
        {
            return this.DeliveryNoteList?.SelectFirstDeliveryNote() ?? Task.CompletedTask;
        }
    }
}
