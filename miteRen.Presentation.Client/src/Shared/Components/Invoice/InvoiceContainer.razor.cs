/*
 * Blazor component behind an invoice list that loads invoice pages through the cascaded
 * RegisterInvoiceViewModel, tracks the selected invoice with an optional PDF preview, and runs
 * copy printing (printer, A4, PDF), issue-note printing, email and void actions. The copy flows
 * first confirm with the user, asking for a copy reason when ParameterLoader.AskPrintCopyReason is
 * set. They then re-fetch the invoice through a MediatR GetInvoiceQuery and hand it to the view
 * model's PrintContainer. The SelectedInvoice field, set by InvoiceSelected, is what the print
 * helpers read. InvoiceListModel is shared by OnLoadData, OnRemoteInvoiceOpened,
 * SetInvoiceSelected and HasRemoteInvoices, and parents learn of selection, voiding and printing
 * through the EventCallback parameters.
 */
using DevExpress.XtraReports.UI;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Email;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;
public partial class InvoiceContainer : ComponentBase
{
    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private CommonLocalizer CommonLoc { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Current page of invoices plus the selection. OnLoadData either overwrites its fields in
    /// place or replaces the whole object, depending on whether InvoicesEnumerable is already set.
    /// </summary>
    InvoiceListModel InvoiceListModel = new InvoiceListModel();

    /// <summary>
    /// Kept upper-cased by OnSearch and passed to GetInvoicesPaged on every load.
    /// </summary>
    private string SearchQuery = string.Empty;

    /// <summary>
    /// Set by ScanRecieved; OnLoadData and OnRemoteInvoiceOpened reset it to empty whenever
    /// SearchQuery is empty.
    /// </summary>
    private string scannedQuery = string.Empty;

    [Inject]
    private EmailService EmailService { get; set; }

    [Inject]
    private IFileManagerService FileManagerService { get; set; }

    /// <summary>
    /// Every use here goes through a null check, so code paths that reload or select before this is
    /// assigned do nothing.
    /// </summary>
    private InvoiceList InvoiceList;

    /// <summary>
    /// Read by PrintInvoice, PrintInvoiceToPdf and TestFiscalization. The print handlers take a
    /// parameter of the same name, but those helpers still use this field.
    /// </summary>
    public InvoiceDto? SelectedInvoice;

    /// <summary>
    /// PDF bytes of the current selection, rendered only when ShowPreview is on.
    /// </summary>
    private byte[]? previewPdf;

    /// <summary>
    /// Cleared at the start of every print flow and on selection, then set to the freshly fetched
    /// invoice just before printing.
    /// </summary>
    private InvoiceDto? InvoiceToPrint;

    [Parameter]
    public bool ShowPreview { get; set; }

    [Inject]
    private ILogger Logger { get; set; }

    [Parameter]
    public bool FillAvailableHeight { get; set; } = false;

    [Parameter]
    public bool Reorderable { get; set; } = false;

    [Parameter]
    public bool Resizable { get; set; } = false;

    [Inject]
    private IFiscalizationService fiscalService { get; set; }

    [Inject]
    private IPosParameterService paramService { get; set; }

    [Inject]
    private ISDialogService dialogService { get; set; }

    private bool showFiskalTest => false;

    [Inject]
    private IPosPrintService printService { get; set; }

    [Inject]
    private IInvoiceService invoiceService { get; set; }

    [Inject]
    private IMediator Mediator { get; set; }

    [Parameter]
    public EventCallback<InvoiceDto> OnInvoiceSelected { get; set; }

    [Parameter]
    public EventCallback<InvoiceDto> OnVoidInvoice { get; set; }

    [Parameter]
    public EventCallback<InvoiceDto> OnInvoicePrinted { get; set; }
    [CascadingParameter]
    public RegisterInvoiceViewModel InvoiceModel { get; set; }

    [Inject]
    private IDialogProxyService PrintDialogService { get; set; }

    [Inject]
    private ISDialogService DialogService { get; set; }

    /// <summary>
    /// Null whenever the view model has no PrintContainer. The print helpers and OnPrintIssueNote
    /// then do nothing, and the PDF save falls back to an empty byte array.
    /// </summary>
    public PrintContainer? PrintCont { get => InvoiceModel.PrintContainer; }

    private async Task InvoiceSelected(InvoiceDto dto)
    {
        // The old print target is dropped so a new selection never carries a previous invoice into
        // printing.
        SelectedInvoice = dto;
        InvoiceToPrint = null;

        if (ShowPreview && dto != null)
        {
            // The preview uses the report chosen in the default print settings. The PDF is built
            // before the parent is notified, so the parent sees the selection only after the
            // preview is ready.
            var defaultSettings = await printService.GetDefaultSettings("");
            var report = defaultSettings.SelectedReport;

            previewPdf = await printService.GetReportAsPDF(report, dto);
            await InvokeAsync(StateHasChanged);
        }

        await OnInvoiceSelected.InvokeAsync(dto);
    }

    private Task OnCancelClicked(InvoiceDto? selectedInvoice)
    {
        // A null selection completes immediately without asking the parent to void anything.
        if (selectedInvoice != null)
        {
            return OnVoidInvoice.InvokeAsync(selectedInvoice);
        }
        return Task.CompletedTask;
    }

    private async Task OnPrintCopy(InvoiceDto SelectedInvoice)
    {
        // Reports a failed print to the view model with printed = false, an empty reason and a
        // no-op download callback, so no PDF is offered from this path.
        async Task onPrintingFailed()
        {
            if (SelectedInvoice == null)
            {
                await PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());
                return;
            }
            await InvoiceModel.HandleInvoicePostPrinting(false, SelectedInvoice, string.Empty, async invoice => { });
        }

        // Triggers invoice synchronisation through the view model once the printer reports
        // success.
        async Task onPrintingFinished()
        {
            InvoiceModel.SyncInvoices();
            await Task.CompletedTask;
        }

        // cancelPrinting marks that the user declined, which skips the post-printing handling
        // entirely. printed records whether PrintInvoice returned without throwing.
        bool cancelPrinting = false;
        bool printed = false;

        InvoiceToPrint = null;

        if (SelectedInvoice != null)
        {
            string? errorReason = null;
            if (InvoiceModel.ParameterLoader.AskPrintCopyReason)
            {
                // The DocumentCopy dialog collects the copy reason. The " (F9)" hint on the
                // confirm button is added only when MobileHelper.IsMobile is false.
                var dialogResult = await DialogService.Show<DocumentCopy>(Loc.GetInvoicesPrintTitle(), options =>
                {
                    options.AddCancelButton();
                    string confirmText = Loc.GetInvoicesPrintCopy();
                    if (!MobileHelper.IsMobile)
                    {
                        confirmText += " (F9)";
                    }
                    options.AddPrimaryFooterButton(button => { button.Text = confirmText; button.Submit = true; });
                    options.MinWidth = "650px";
                    options.EnterConfirms = true;
                }).Result;

                // Any button other than Cancel confirms. A null BtnId, for example when the dialog
                // closes without a button, counts as cancel.
                if (dialogResult.BtnId != null && dialogResult.BtnId.ButtonId != SDialogButtonId.Cancel)
                {
                    try
                    {
                        // The dialog's Data, if present, is converted to text and used as the
                        // print reason; otherwise PrintInvoice uses its default empty reason.
                        if (dialogResult.Data != null)
                        {
                            string printReason = dialogResult.Data.ToString();
                            await PrintInvoice(onPrintingFinished, onPrintingFailed, printReason);
                        }
                        else
                        {
                            await PrintInvoice(onPrintingFinished, onPrintingFailed);
                        }
                        printed = true;
                    }
                    catch { }
                }
                else
                {
                    cancelPrinting = true;
                }
            }
            else
            {
                // The Yes/No box returns a nullable bool; the `?? false` below treats a dismissed
                // box (null) the same as No.
                bool? decision = await DialogService.ShowYesNoMessageBox(Loc.GetInvoicesPrintTitle(),
                    (MarkupString)Loc.GetInvoicesPrintQuestion(), null, null, null, options =>
                    {
                        options.EnterConfirms = true;
                    });
                if (decision ?? false)
                {
                    try
                    {
                        await PrintInvoice(onPrintingFinished, onPrintingFailed);
                        printed = true;
                    }
                    catch (Exception ex)
                    {
                        // On this path the exception message is kept and passed to
                        // HandleInvoicePostPrinting as the error reason.
                        errorReason = ex.Message;
                    }
                }
                else
                {
                    cancelPrinting = true;
                }
            }

            if (!cancelPrinting)
            {
                // Runs after both confirmed paths. The callback offers the fiscal copy as a PDF
                // file; a null invoice from the view model skips it.
                await InvoiceModel.HandleInvoicePostPrinting(printed, SelectedInvoice, errorReason ?? string.Empty, async invoice =>
                {
                    if (invoice == null)
                    {
                        return;
                    }

                    // Portrait layout asks with a confirm box, and anything other than an explicit
                    // confirm stops before saving. Other layouts show the invoice in
                    // InvoicePDFDownloadDialogContent with A4 = false before the save.
                    if (InvoiceModel.ScreenLayoutService.Mode == ScreenMode.Portrait)
                    {
                        bool? download = await PrintDialogService.ShowConfirmCancelMessageBox(Loc.GetExceptionPrintTitle(),
                            (MarkupString)Loc.GetExceptionPrintDownloadFile(), button =>
                            {
                                button.Text = Loc.GetExceptionPrintDownloadFileButton();
                            });
                        if (!(download ?? false))
                        {
                            return;
                        }
                    }
                    else
                    {
                        var dialogResult = await DialogService.Show<InvoicePDFDownloadDialogContent>(Loc.GetExceptionPrintTitle(), param =>
                        {
                            param.Add(nameof(InvoicePDFDownloadDialogContent.Invoice), invoice);
                            param.Add(nameof(InvoicePDFDownloadDialogContent.A4), false);
                        }, opt =>
                        {
                            opt.AddPrimaryFooterButton(button =>
                            {
                                button.Text = Loc.GetExceptionPrintDownloadFileButton();
                                button.Submit = true;
                            });
                        }).Result;
                    }
                    // save PDF to users folder
                    await FileManagerService.SavePdfAsync($"{invoice.GetFURSNumber(InvoiceModel.Country)}.pdf", () =>
                    {
                        // The file name comes from invoice.GetFURSNumber for the view model's
                        // Country, e.g. "<number>.pdf", and the bytes are produced only when the
                        // file manager asks for them.
                        return PrintCont?.GetReportBytes(invoice) ?? Task.FromResult(Array.Empty<byte>());
                    });
                });
            }
        }
    }

    private async Task OnPrintCopyA4(InvoiceDto SelectedInvoice)
    {
        // Unlike OnPrintCopy, a failed A4 print only shows the error box, and success only sends
        // SynchronizationInvoiceTriggerCommand; there is no post-printing handling here.
        Task onPrintingFailed()
        {
            return PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());
        }

        Task onPrintingFinished()
        {
            return Mediator.Send(new SynchronizationInvoiceTriggerCommand());
        }

        InvoiceToPrint = null;

        if (SelectedInvoice != null)
        {
            // The reason branch mirrors OnPrintCopy, but exceptions from PrintInvoice are not
            // caught here and pass to the caller.
            if (InvoiceModel.ParameterLoader.AskPrintCopyReason)
            {
                var dialogResult = await DialogService.Show<DocumentCopy>(Loc.GetInvoicesPrintTitle(), (o) =>
                {
                    o.AddCancelButton();
                    string confirmText = Loc.GetInvoicesPrintCopy();
                    if (!MobileHelper.IsMobile)
                    {
                        confirmText += " (F9)";
                    }
                    o.AddPrimaryFooterButton(button => { button.Text = confirmText; button.Submit = true; });
                    o.MinWidth = "650px";
                    o.EnterConfirms = true;
                }).Result;

                if (dialogResult.BtnId != null && dialogResult.BtnId.ButtonId != SDialogButtonId.Cancel)
                {
                    if (dialogResult.Data != null)
                    {
                        string printReason = dialogResult.Data.ToString();
                        await PrintInvoice(onPrintingFinished, onPrintingFailed, printReason);
                    }
                    else
                    {
                        await PrintInvoice(onPrintingFinished, onPrintingFailed);
                    }
                }
            }
            else
            {
                // Without a reason prompt, the A4 confirm dialog is shown with Yes/No buttons at a
                // fixed 500px width.
                var dialogResult = await DialogService.Show<PrintA4ConfirmDialogContent>(Loc.GetInvoicesPrintTitle(), opt =>
                {
                    opt.AddYesNoButton();
                    opt.EnterConfirms = true;
                    opt.Width = "500px";
                }).Result;
                if (dialogResult.BtnId != null && dialogResult.BtnId.ButtonId == SDialogButtonId.Yes)
                {
                    // The print reason is empty, and the A4 confirm dialog's data is passed as the
                    // printerId argument. Only an explicit Yes prints.
                    await PrintInvoice(onPrintingFinished, onPrintingFailed, "", dialogResult.Data?.ToString() ?? string.Empty);
                }
            }

        }
    }

    private async Task OnPrintCopyToPdf(InvoiceDto SelectedInvoice)
    {
        // Both dialog branches below fall through to ReloadData and OnInvoicePrinted, so the
        // parent is notified even when the user declines.
        InvoiceToPrint = null;
        if (SelectedInvoice != null)
        {
            if (InvoiceModel.ParameterLoader.AskPrintCopyReason)
            {
                var dialogResult = await DialogService.Show<DocumentCopy>(Loc.GetInvoicesPrintTitle(), (o) =>
                {
                    o.AddCancelButton();
                    string confirmText = Loc.GetInvoicesPrintCopy();
                    if (!MobileHelper.IsMobile)
                    {
                        confirmText += " (F9)";
                    }
                    o.AddPrimaryFooterButton(button => { button.Text = confirmText; button.Submit = true; });
                    o.MinWidth = "650px";
                    o.EnterConfirms = true;
                }).Result;

                if (dialogResult.BtnId != null && dialogResult.BtnId.ButtonId != SDialogButtonId.Cancel)
                {
                    if (dialogResult.Data != null)
                    {
                        string printReason = dialogResult.Data.ToString();
                        // The empty first argument is the printerId; the dialog text becomes the
                        // print reason.
                        await PrintInvoiceToPdf("", printReason);
                    }
                    else
                    {
                        await PrintInvoiceToPdf();
                    }
                }

            }
            else
            {
                bool? decision = await DialogService.ShowYesNoMessageBox(Loc.GetInvoicesPrintTitle(),
                    (MarkupString) Loc.GetInvoicesPrintQuestion(), null, null, null, options =>
                    {
                        options.EnterConfirms = true;
                    });
                // As in OnPrintCopy, a null decision counts as No.
                if (decision ?? false)
                {
                    await PrintInvoiceToPdf();
                }
            }

            ReloadData();
            await OnInvoicePrinted.InvokeAsync(SelectedInvoice);
        }
    }

    private async Task OnPrintIssueNote(InvoiceDto? selectedInvoice)
    {
        // Both a selected invoice and a print container are needed, otherwise the call returns
        // silently.
        if (selectedInvoice == null || PrintCont == null) { return; }

        // An invoice without issue-note items gets a warning box instead of an empty printout.
        if (!selectedInvoice.HasIssueNoteItems)
        {
            await PrintDialogService.ShowMessageBox(
                title: CommonLoc.GetCommonTextWarning(),
                message: Loc.GetInvoicesPrintNoIssueNoteItems(),
                yesText: "OK");
            return;
        }

        // Issue notes are printed from a fresh copy fetched by Id rather than the grid row. A
        // failed query returns silently without any message.
        var queryResult = await Mediator.Send(new GetInvoiceQuery { Id = selectedInvoice.Id });
        if (!queryResult.Succeeded || queryResult.Data == null)
        {
            return;
        }

        async Task onPrintingFailed()
        {
            await PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(),
                Loc.GetInvoicesPrintErrorMessage());
        }

        try
        {
            // The printer comes from the default settings; completion is a no-op and the reason is
            // always empty.
            var defaultSettings = await printService.GetDefaultSettings("");
            await PrintCont.PrintIssueNote(queryResult.Data, () => Task.CompletedTask,
                onPrintingFailed: onPrintingFailed, printerId: defaultSettings.SelectedPrinter, printReason: "");
        }
        catch
        {
            // An exception thrown by GetDefaultSettings or PrintIssueNote is reported through the
            // same error box the container's failure callback uses.
            await onPrintingFailed();
        }
    }

    private void OnSearch(string searchQuery)
    {
        // Upper-casing here means every load queries with an upper-case search string.
        SearchQuery = searchQuery.ToUpper();
        InvoiceList?.Reload();
    }

    private async Task OnSendEmail(InvoiceDto SelectedInvoice, bool A4 = false)
    {
        // used by google auth api call to open OAuth dialog
        async Task<bool> OAuthDialog()
        {
            bool? success = false;
            // The message box is shown on the component's synchronisation context because the
            // email service may call this from elsewhere. A null result counts as not confirmed.
            await InvokeAsync(async () =>
            {

                success = await DialogService.ShowMessageBox(Loc.GetEmailAuthentication(),
                    Loc.GetEmailAfterOAuth(),
                    CommonLoc.GetButtonsbtnContinue(),
                    null,
                    CommonLoc.GetButtonsbtnCancel());
            });
            return success ?? false;
        }

        var dialogResult = await DialogService.Show<EmailDialogContent>(Loc.GetEmailSendEmail(), param =>
        {
            // With no invoice, the email dialog opens without its Invoice, A4 and Country
            // parameters.
            if (SelectedInvoice != null)
            {
                param.Add(nameof(EmailDialogContent.Invoice), SelectedInvoice);
                param.Add(nameof(EmailDialogContent.A4), A4);
                param.Add(nameof(EmailDialogContent.Country), InvoiceModel.Country);
            }
        }, opt =>
        {
            opt.AddConfirmCancelButton();
            opt.MinWidth = "750px";
            opt.MaxWidth = "750px";
            opt.MinHeight = "500px";
        }).Result;

        // if user selected OK, actually send the email
        if (dialogResult != null && dialogResult.HasConfirmed)
        {
            // A confirmed dialog whose Data is not an EmailModel ends the method without sending.
            if (dialogResult.Data is not EmailModel emailModel)
                return;
            // Success shows a toast on the renderer and triggers invoice synchronisation; errors
            // are logged under "Email" and toasted with the message. A false return additionally
            // shows the invoices' email-error box.
            if (!await EmailService.SendEmail(emailModel,
                OAuthDialog,
                async () =>
                {
                    await InvokeAsync(() =>
                    {
                        ToastService.Success(Loc.GetEmailSent(), null);
                    });
                    await Mediator.Send(new SynchronizationInvoiceTriggerCommand());
                },
                async message =>
                {
                    Logger.AddToLog("Email", message, Common.Enumerations.LogType.Error);
                    await InvokeAsync(() =>
                    {
                        ToastService.Error(Loc.GetEmailErrorSending() + ": " + message, null);
                    });
                }))
            {
                await PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(),
                    Loc.GetInvoicesPrintEmailError());
            }
        }
    }

    private async Task<InvoiceListModel> OnLoadData(GridReadEventArgs args)
    {
        // Grid pages are 1-based: page 3 with a page size of 20 gives take = 20 and skip = 40.
        int take = args.Request.PageSize;
        int skip = (args.Request.Page - 1) * args.Request.PageSize;

        // When a list is already loaded, the existing model is updated in place. A null result
        // from the view model here is treated as a retrieval error and thrown.
        if (InvoiceListModel.InvoicesEnumerable != null)
        {
            var updatedInvoices = await InvoiceModel.GetInvoicesPaged(SearchQuery, take, skip, InvoiceModel.InvoiceToQuery);
            if (updatedInvoices != null)
            {
                InvoiceListModel.InvoicesQueryable = updatedInvoices.InvoicesQueryable;
                InvoiceListModel.InvoicesEnumerable = updatedInvoices.InvoicesEnumerable;
                InvoiceListModel.Total = updatedInvoices.Total;
            }
            else
            {
                throw new Exception(Loc.GetExceptionInvoiceRetrievingError());
            }
        }
        else
        {
            // Otherwise the model is replaced, and a null result becomes an empty list with Total
            // = 0. That empty enumerable is non-null, so later loads take the in-place branch
            // above.
            InvoiceListModel = await InvoiceModel.GetInvoicesPaged(SearchQuery, take, skip, InvoiceModel.InvoiceToQuery) ??
                new InvoiceListModel() { InvoicesEnumerable = Array.Empty<InvoiceDto>(), Total = 0 };
            // When the view model asked for a specific invoice, the first row returned is selected
            // and pushed to the list's OnSelected handler, or the selection is cleared if no row
            // came back.
            if (InvoiceModel.InvoiceToQuery != null)
            {
                var item = InvoiceListModel.InvoicesEnumerable?.FirstOrDefault() ??
                InvoiceListModel.InvoicesQueryable?.FirstOrDefault();
                InvoiceListModel.SelectedItems = item == null ? [] : [item];
                await (InvoiceList?.OnSelected(InvoiceListModel.SelectedItems) ?? Task.CompletedTask);
            }
        }

        if (SearchQuery == "")
        {
            scannedQuery = "";
        }

        // InvoiceToQuery is consumed once per load, so later page changes query normally.
        InvoiceModel.SetInvoiceToQuery(null);
        return InvoiceListModel;
    }

    private async Task PrintInvoice(Func<Task> onPrintingFinished, Func<Task> onPrintingFailed,
        string printReason = "", string printerId = "")
    {
        // Nothing happens without a selected invoice and a print container, and a failed or empty
        // query also ends silently; the caller's callbacks are then never invoked.
        if (SelectedInvoice != null && PrintCont != null)
        {
            var result = await Mediator.Send(new GetInvoiceQuery { Id = SelectedInvoice.Id });
            if (result.Succeeded && result.Data != null)
            {
                var invoiceToPrint = result.Data;
                // The component re-renders with InvoiceToPrint set before PrintCont.Print is
                // called.
                InvoiceToPrint = invoiceToPrint;
                await InvokeAsync(StateHasChanged);

                // Wraps the caller's completion so that, after it, the parent receives the fetched
                // invoice through OnInvoicePrinted and the list reloads, both on the renderer.
                async Task onPrintingFinishedInvoice()
                {
                    await onPrintingFinished();
                    await InvokeAsync(async () =>
                    {
                        await OnInvoicePrinted.InvokeAsync(invoiceToPrint);
                        ReloadData();
                    });
                }

                await PrintCont.Print(invoiceToPrint, onPrintingFinishedInvoice, onPrintingFailed, printerId, printReason);
            }
        }
    }

    private async Task PrintInvoiceToPdf(string printerId = "", string printReason = "")
    {
        // Same guard and fetch as PrintInvoice, but no completion or failure callbacks are passed
        // to PrintAsPdf.
        if (SelectedInvoice != null && PrintCont != null)
        {
            var result = await Mediator.Send(new GetInvoiceQuery { Id = SelectedInvoice.Id });
            if (result.Succeeded && result.Data != null)
            {
                InvoiceToPrint = result.Data;
                await InvokeAsync(StateHasChanged);

                await PrintCont.PrintAsPdf(InvoiceToPrint, printerId, printReason, false);
            }
        }
    }

    private async Task TestFiscalization()
    {
        // Sends the selected invoice to the fiscalization service and shows the returned EOR and
        // message on success, or only the message on failure. Without a selection it just logs a
        // debug entry.
        if (SelectedInvoice != null)
        {
            Logger.AddToLog("Fiscalization", "Triggering fiscalization", Common.Enumerations.LogType.Debug);
            var res = await fiscalService.FiscalizeInvoice(SelectedInvoice, false);
            if (res.IsOk)
            {
                await DialogService.ShowMessageBox("Fiscal res", "Pridobljen EOR " + res.EOR + ", " + res.Message);
            }
            else
            {
                await DialogService.ShowMessageBox("Fiscal res", "Napaka: " + res.Message);
            }
        }
        else { Logger.AddToLog("Fiscalization", "Invoice is not selected!", Common.Enumerations.LogType.Debug); }
    }

    public async Task ScanRecieved(string scan)
    {
        // The scan is stored after a 5 ms delay and the component is asked to re-render.
        await Task.Delay(5);
        scannedQuery = scan;
        await InvokeAsync(StateHasChanged);
    }

    public void ReloadData()
    {
        InvoiceList?.Reload();
    }

    private Task OnRemoteInvoiceOpened(InvoiceDto remoteInvoice)
    {
        // The remote invoice replaces the page contents. Because InvoicesEnumerable is now
        // non-null, the next OnLoadData takes the in-place update branch.
        InvoiceListModel.InvoicesEnumerable = new List<InvoiceDto> { remoteInvoice };

        if (InvoiceList != null)
        {
            InvoiceList.Reload(true);
        }

        if (SearchQuery == "")
        {
            scannedQuery = "";
        }
        // Clears the pending query the same way OnLoadData does, then selects the row and notifies
        // the parent as a normal selection would.
        InvoiceModel.SetInvoiceToQuery(null);
        InvoiceList?.SelectRow(remoteInvoice);
        return OnInvoiceSelected.InvokeAsync(remoteInvoice);
    }

    /// <summary>
    /// Only use to set inital selected/previewd invoice
    /// </summary>
    /// <param name="invoice"></param>
    public void SetInvoiceSelected(InvoiceDto? invoice)
    {
        // A null invoice leaves an empty selection rather than a null list.
        if (invoice == null)
        {
            InvoiceListModel.SelectedItems = [];
            return;
        }
        InvoiceListModel.SelectedItems = [invoice];
    }

    /// <summary>
    /// The non-short-circuit | evaluates both sources. The result is true if either the enumerable
    /// or the queryable holds a Remote-sourced invoice; a null source counts as false.
    /// </summary>
    public bool HasRemoteInvoices => (InvoiceListModel.InvoicesEnumerable?.Any(i => i.InvoiceSource == InvoiceSource.Remote) ?? false) |
        (InvoiceListModel.InvoicesQueryable?.Any(i => i.InvoiceSource == InvoiceSource.Remote) ?? false);
}
