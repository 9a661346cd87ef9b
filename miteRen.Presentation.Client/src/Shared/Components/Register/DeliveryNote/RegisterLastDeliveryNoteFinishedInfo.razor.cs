/*
 * Shows the summary of the most recently finished delivery note, with its number, value, discount,
 * VAT and payment total, and offers email and print actions for it. All document data and
 * navigation state come from the cascaded view model, so the component keeps only two flags of its
 * own: whether it has rendered once and whether a print is running. Printing loads the stored copy
 * of the note through the mediator, picks a printer and sends one print job per copy. Emailing
 * opens a dialog and passes the confirmed model to the email service with callbacks that raise
 * toasts. Other public methods let the owner start a new note, edit the finished one, re-render,
 * or clear the panel.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Common.Localization;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Email;
using miteRen.Presentation.Client.Shared.Components.Print;
using System.Text.Json;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    public class RegisterLastDeliveryNoteFinishedInfo : ComponentBase
    {
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IPosHardwareCacheService PosHardwareCache { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        [Inject] private miteRen.Logger.Interfaces.ILogger Logger { get; set; }

        [CascadingParameter] public RegisterDeliveryNoteViewModel ViewModel { get; set; }

        [Inject] private IDialogProxyService PrintDialogService { get; set; }
        [Inject] private ISDialogService DialogService { get; set; }
        [Inject] private IEmailService CommonEmailService { get; set; }
        [Inject] private miteRen.Presentation.Client.Services.EmailService EmailService { get; set; }
        [Inject] private CommonLocalizer CommonLoc { get; set; }

        [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
        /// <summary>
        /// Becomes true after the first render; until then ClearLastFinishedDeliveryNote does
        /// nothing.
        /// </summary>
        private bool Rendered { get; set; }
        /// <summary>
        /// While true, the action buttons are disabled and further print clicks are ignored.
        /// </summary>
        private bool PrintInProgress { get; set; }

        /// <summary>
        /// Reads through to the cascaded view model, so it needs ViewModel to be set.
        /// </summary>
        public PrintContainer PrintCont => ViewModel.PrintContainer;

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                Rendered = true;
            }
        }

        /// <summary>
        /// The outer tree uses sequence numbers 0, 1, 29 and 30, and the child fragment uses 2 to
        /// 28. The numbers must stay unique and stable so Blazor's diffing can match nodes between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<ScreenCenter>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)FinishedDocumentRenderFragment);
            __builder.CloseComponent();
            __builder.AddMarkupContent(29, "\r\n\r\n\r\n");
            __builder.AddMarkupContent(30, @"<style>
    .DeliveryNoteFinished {
        text-align: center;
        font: normal normal 600 26px/36px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
    }

    .StartAnotherDeliveryNote {
        text-align: center;
        font: normal normal 600 14px/19px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
    }

    .Amount {
        text-align: center;
        font: normal normal 600 26px/36px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
        margin-top: calc(5vh / var(--zoom));
    }

    .AmountSmall
    {
        text-align: center;
        font: normal normal 600 22px/32px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
        margin-top: calc(5vh / var(--zoom));
    }

    .DeliveryNoteFinishButtons {
        padding: 10px;
        padding-right: 30px;
        height: 100%
    }

    .DeliveryNoteFinishButton {
        font-size: 16px !important;
        font-weight: 500 !important;
        width: 100%;
        height: 40%;
    }

</style>");
        }

        private void FinishedDocumentRenderFragment(RenderTreeBuilder __builder2)
        {
            __builder2.OpenElement(2, "div");
            __builder2.AddAttribute(3, "class", "DeliveryNoteFinished");
            // A backend number takes priority and is shown as "{number}.{Year}", so number 42
            // appears as "42." followed by the year. Without one, the local DocumentNumber is
            // shown instead.
            if (!string.IsNullOrEmpty(ViewModel.LastFinishedDocument?.DeliveryNoteBackendNumber))
            {
                __builder2.AddContent(4, (MarkupString)Loc.GetDeliveryNotesDeliveryNoteFinished($"{ViewModel.LastFinishedDocument.DeliveryNoteBackendNumber}.{ViewModel.LastFinishedDocument.Year}"));
            }
            else
            {
                __builder2.AddContent(5, (MarkupString)Loc.GetDeliveryNotesDeliveryNoteFinished(ViewModel.LastFinishedDocument?.DocumentNumber));
            }
            __builder2.CloseElement();
            __builder2.AddMarkupContent(6, "\r\n\r\n    ");

            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "StartAnotherDeliveryNote");
            __builder2.AddContent(9, (MarkupString)Loc.GetDeliveryNotesDeliveryNoteBeginNew());
            __builder2.CloseElement();
            __builder2.AddMarkupContent(10, "\r\n\r\n    ");

            __builder2.OpenElement(11, "div");
            __builder2.AddAttribute(12, "class", "AmountSmall");
            // Amounts use the "0.00" format, so 12.5 shows as "12.50". The nullable totals below
            // go through GetValueOrDefault, so a missing discount or VAT shows as "0.00". If there
            // is no document at all, a null string is passed to the localizer.
            __builder2.AddContent(13, (MarkupString)Loc.GetDeliveryNotesDeliveryNoteValue(ViewModel.LastFinishedDocument?.TotalValue.ToString("0.00"), ViewModel.Currency));
            __builder2.AddMarkupContent(14, "<br>\r\n        ");
            __builder2.AddContent(15, (MarkupString)Loc.GetDeliveryNotesDeliveryNoteDiscountAmount(ViewModel.LastFinishedDocument?.TotalDiscount.GetValueOrDefault().ToString("0.00"), ViewModel.Currency));
            __builder2.AddMarkupContent(16, "<br>\r\n        ");
            __builder2.AddContent(17, (MarkupString)Loc.GetDeliveryNotesDeliveryNoteVAT(ViewModel.LastFinishedDocument?.TotalVAT.GetValueOrDefault().ToString("0.00"), ViewModel.Currency));
            __builder2.AddMarkupContent(18, "<br>");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(19, "\r\n    ");

            __builder2.OpenElement(20, "div");
            __builder2.AddAttribute(21, "class", "Amount");
            __builder2.AddContent(22, (MarkupString)Loc.GetDeliveryNotesDeliveryNoteAmount(ViewModel.LastFinishedDocument?.TotalPayment.GetValueOrDefault().ToString("0.00"), ViewModel.Currency));
            __builder2.CloseElement();
            __builder2.AddMarkupContent(23, "\r\n    <br>\r\n    ");

            __builder2.OpenComponent<IssuedDeliveryNoteActionButtons>(24);
            __builder2.AddComponentParameter(25, "OnMailClicked", EventCallback.Factory.Create(this, OnEmailClicked));
            __builder2.AddComponentParameter(26, "OnPrintClicked", EventCallback.Factory.Create<int>(this, OnPrintClicked));
            // Buttons can only be used once the note is synchronized and no print is running,
            // which blocks overlapping print or email actions.
            __builder2.AddComponentParameter(27, "Enabled", ViewModel.IsSynchronized && !PrintInProgress);
            __builder2.AddComponentParameter(28, "DefaultPrintCount", 1);
            __builder2.CloseComponent();
        }

    /// <summary>
    /// The customer display is notified first, then the panel is hidden and the state changes. The
    /// navigation refresh comes after the state change so it shows the ready-to-edit state.
    /// </summary>
    public async Task OnNewClicked()
    {
        ViewModel.CustomerDisplayNewDeliveryNoteRequested?.Invoke();

        ViewModel.ShowLastFinishedDocumentPanel = false;
        await ViewModel.GoToState(RegisterInvoiceState.ReadyToEdit_DeliveryNote);

        if (ViewModel.RegisterNavigationContainer != null)
            await ViewModel.RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.Refresh();

        if (ViewModel.LegalPersonSearch != null)
            await ViewModel.LegalPersonSearch.Clear(true, true);
    }
    /// <summary>
    /// Fails fast when there is no finished document. The panel and state only change if the edit
    /// initialization succeeds; otherwise the summary stays visible.
    /// </summary>
    public async Task OnEditClicked()
    {
        if (ViewModel.LastFinishedDocument == null)
            throw new InvalidOperationException("Last finished document is null");

        if (await ViewModel.InitializeDeliveryNoteEdit(ViewModel.LastFinishedDocument))
        {
            ViewModel.ShowLastFinishedDocumentPanel = false;
            await ViewModel.GoToState(RegisterInvoiceState.ReadyToEdit_DeliveryNote);

            if (ViewModel.RegisterNavigationContainer != null)
                await ViewModel.RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.Refresh();
        }
    }

    public async Task OnPrintClicked(int copyCount)
    {
        // This guard, together with setting the flag and re-rendering before any await, stops a
        // second click from starting parallel print runs.
        if (PrintInProgress)
            return;

        if (ViewModel.LastFinishedDocument == null)
            throw new InvalidOperationException("Last finished document is null");

        PrintInProgress = true;
        await InvokeAsync(StateHasChanged);

        int remainingPrints = copyCount;
        bool printStarted = false;

        try
        {
            // Passed to every print job. It clears the busy flag before showing the error, so the
            // buttons are already usable again when the message appears.
            Func<Task> onPrintFailed = async () =>
            {
                await ResetPrintState();
                await PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());
            };

            // Runs once per finished copy. Each completion triggers a synchronization command,
            // then counts down from copyCount. With copyCount 2, the first completion leaves 1 and
            // the second reaches 0 and clears the busy flag. Interlocked keeps the count
            // consistent if completions overlap.
            Func<Task> onPrintingFinished = async () =>
            {           
                var updateCommand = new SynchronizationDeliveryNoteTriggerCommand();
                await Mediator.Send(updateCommand);

                if (Interlocked.Decrement(ref remainingPrints) <= 0)
                    await ResetPrintState();
            };

            // If there are no printers, or the stored note cannot be loaded, no print starts, and
            // the flag is reset by the printStarted check below.
            var printers = await PosHardwareCache.GetPosPrinters();
            if (printers is { Count: > 0 })
            {
                var query = new GetLocalDeliveryNoteQuery { Guid = ViewModel.LastFinishedDocument.Id };
                var localDeliveryNoteResult = await Mediator.Send(query);

                if (localDeliveryNoteResult != null && localDeliveryNoteResult.Succeeded && localDeliveryNoteResult.Data != null)
                {
                    // Prefer A4, fall back to any available printer
                    var selectedPrinter = printers
                        .Where(f => f.IsValid && JsonSerializer.Deserialize<PosHardwarePrinterSettings>(f.Settings)?.PrintType == miteRen.Common.Enumerations.Report.PaperType.A4)
                        .FirstOrDefault() ?? printers.FirstOrDefault();

                    if (selectedPrinter == null)
                    {
                        await PrintDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetPosHardwareNoA4Printer());
                    }
                    else
                    {
                        // Each copy is a separate print call that shares the same callbacks, so
                        // the countdown above sees one completion per copy.
                        for (int i = 0; i < copyCount; i++)
                        {
                            printStarted = true;
                            await PrintCont.PrintDeliveryNote(localDeliveryNoteResult.Data, onPrintingFinished, onPrintFailed, selectedPrinter.Id);
                        }
                    }
                }
            }

            if (!printStarted)
                await ResetPrintState();
        }
        catch
        {
            // ResetPrintState only clears the flag and re-renders, so running it again from catch,
            // finally or a callback leaves the same state. The exception is rethrown to the
            // caller.
            await ResetPrintState();
            throw;
        }
        finally
        {
            await ResetPrintState();
        }
    }

    public async Task OnEmailClicked()
    {
        // The dialog gets document parameters only when a finished document exists. It always
        // requests the A4 layout and passes the view model's country.
        var result = await DialogService.Show<EmailDialogContent>(
             Loc.GetEmailSendEmail(),
             param =>
             {
                 if (ViewModel.LastFinishedDocument != null)
                 {
                     param.Add("DeliveryNote", ViewModel.LastFinishedDocument);
                     param.Add("A4", true);
                     param.Add("Country", ViewModel.Country);
                 }
             },
             opt =>
             {
                 opt.AddConfirmCancelButton();
                 opt.MinWidth = "750px";
                 opt.MaxWidth = "750px";
                 opt.MinHeight = "500px";
             }).Result;

        // Only a confirmed dialog with data continues. Data is cast directly to EmailModel, so the
        // dialog must return that type.
        if (result != null && result.HasConfirmed && result.Data != null)
        {
            var email = (EmailModel)result.Data;
            // Lets the email service ask the user to continue after OAuth. The message box is
            // shown through the component's dispatcher, and a null result, such as a dismissed
            // box, counts as false.
            Func<Task<bool>?>? AskForOAuth = async () =>
            {
                bool? success = false;

                await InvokeAsync(async () =>
                {
                    success = await DialogService.ShowMessageBox(Loc.GetEmailAuthentication(), Loc.GetEmailAfterOAuth(), CommonLoc.GetButtonsbtnContinue(), null, CommonLoc.GetButtonsbtnCancel());
                });

                return success ?? false;

            };

            // Toasts go through InvokeAsync so they reach the renderer no matter which context
            // runs the callback.
            Action? onMessageSentSuccessfully = async () =>
            {
                await InvokeAsync(() =>
                {
                    ToastService.Success(Loc.GetEmailSent());
                });
            };

            // The service's failure message goes to the log, while the user only sees a generic
            // localized error toast.
            Action<string>? onMessageSentUnsuccessfully = async (string message) =>
            {
                Logger.AddToLog("Email", message, LogType.Error);
                await InvokeAsync(() =>
                {
                    ToastService.Error(Loc.GetEmailErrorSending());
                });
            };

            await EmailService.SendEmail(email, AskForOAuth, onMessageSentSuccessfully, onMessageSentUnsuccessfully);
        }
    }

    /// <summary>
    /// Lets owners force a re-render through the component's dispatcher instead of calling
    /// StateHasChanged directly.
    /// </summary>
    public Task Refresh()
    {
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The callback runs inside the dispatched block, after the panel is hidden and the document is
    /// cleared. Before the first render nothing happens, so the callback is not invoked either.
    /// </summary>
    public async Task ClearLastFinishedDeliveryNote(Action? OnLastInvoiceOk = null)
    {
        if (Rendered)
        {
            await InvokeAsync(() =>
            {
                ViewModel.ShowLastFinishedDocumentPanel = false;
                ViewModel.LastFinishedDocument = null;

                OnLastInvoiceOk?.Invoke();
            });
        }
    }

    /// <summary>
    /// Dispatches both the flag change and the re-render, so print callbacks can call this from any
    /// context and still re-enable the buttons.
    /// </summary>
    private async Task ResetPrintState()
    {
        await InvokeAsync(() =>
        {
            PrintInProgress = false;
            StateHasChanged();
        });
    }
    }
}
