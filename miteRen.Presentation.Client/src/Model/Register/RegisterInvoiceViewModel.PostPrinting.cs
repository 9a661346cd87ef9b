using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using DevExpress.Data;
using Microsoft.AspNetCore.Components;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.FURS.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.Blazor;

namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// The <see cref="RegisterInvoiceViewModel"/> is a view model designed to encapsulate the display and control logic that pertains to the Pos Register Invoice screen. This includes
/// managing the data associated with the invoice, calculating pertinent valuesand handling user interactions.
/// </summary>
public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if INVOICE_VM_OTHER_MODEL // written against another view model (fileManagerService and selectedPrinter fields, FlexibleDialogService.ShowConfirmCancelMessageBox with button actions): stand nowhere in this program; only the excluded HandlePostPrinting below calls it
    /// <summary>
    /// Saves the invoice as a PDF through the file manager. When confirmation is requested, nothing
    /// is saved unless the cashier explicitly confirms. Without confirmation the save happens
    /// straight away.
    /// </summary>
    private async Task DowloadPdfAndPrint(InvoiceDto invoice, bool requestConfirmation = false)
    {
        if (requestConfirmation)
        {
            // Portrait layout uses a plain confirm/cancel message box. Other layouts show the
            // dedicated download dialog, which receives the invoice itself.
            if (ScreenLayoutService.Mode == ScreenMode.Portrait)
            {
                var confirmed = await FlexibleDialogService.ShowConfirmCancelMessageBox(title: Loc.GetExceptionPrintTitle(), 
                                                                                        message: new MarkupString(Loc.GetExceptionPrintDownloadFile()), 
                                                                                        primaryButtonAction: DialogService.Close, cancelButtonAction: null, options: null, parameters: null);

                // A null result, such as a dismissed message box, counts as a refusal just like an
                // explicit cancel.
                if (confirmed != true) return;
            }
            else
            {
                var downloadDialog = await DialogService.Show<InvoicePDFDownloadDialogContent>(Loc.GetExceptionPrintTitle(), parameters => { 
                                                                                                                   parameters.Add("Invoice", invoice);
                                                                                                                   // The download dialog is opened with A4 set to false
                                                                                                                   // for this invoice.
                                                                                                                   parameters.Add("A4", false);
                                                                                                                   }, options => options.AddPrimaryFooterButton(DialogService.Close)).Result;

                // A null dialog result and an unconfirmed dialog both stop the download.
                if (downloadDialog?.HasConfirmed != true) return;
            }
        }

        // The report bytes are produced by a callback, so they are built only when the save runs.
        // Without a print container the callback returns an empty byte array rather than null. The
        // file is named after the invoice's FURS number for the current country, with a .pdf
        // extension.
        await fileManagerService.SavePdfAsync($"{invoice.GetFURSNumber(Country)}.pdf", () => PrintContainer != null ? PrintContainer.GetReportBytes(invoice, selectedPrinter) : Task.FromResult(Array.Empty<byte>()));
    }
#endif

#if INVOICE_VM_OTHER_MODEL // written against another model (PrintPdfBasedOnSetting, HandleInvoicePostPrinting(isPrinted)): none stands in this program; no callers
    /// <summary>
    /// Prints the invoice according to the printing setting. On success the invoices are
    /// synchronised. On failure the post-printing handling runs, at most once per call, and offers
    /// a PDF download.
    /// </summary>
    private async Task HandlePostPrinting(InvoiceDto invoice)
    {
        bool printed = false;
        var postPrintingHandled = false;

        async Task handlePostPrinting()
        {
            // The flag is set only after the awaited handler returns. A failure that throws leaves
            // it unset, so a later failure callback runs the handling again. Once it completes,
            // repeated failure callbacks do nothing.
            if (postPrintingHandled) return;

            // Post-printing is reported as not printed. The download callback passes true for
            // confirmation, so the cashier is asked before any PDF is saved.
            await HandleInvoicePostPrinting(isPrinted: false, invoice, null, invoiceToDownload => DowloadPdfAndPrint(invoiceToDownload, true));

            postPrintingHandled = true;
        }

        Task handleManuallyPrintingSuccess()
        {
            // A successful print also triggers invoice synchronisation. The failure path does not.
            printed = true;
            SyncInvoices();
            return Task.CompletedTask;
        }

        Task printingFailure()
        {
            // The failure path routes into the one-time post-printing handler instead of calling
            // the invoice handler directly.
            printed = false;  return handlePostPrinting();
        }

        await PrintPdfBasedOnSetting(invoice, handleManuallyPrintingSuccess, printingFailure);
    }
#endif

#if INVOICE_VM_OTHER_MODEL // written against another dialog API (PricePromptDialog, DialogService.Confirm, string-keyed parameters): none stands in this program; no callers
    /// <summary>
    /// Shows the price prompt and reports whether the cashier confirmed it. The ShowNoneOption
    /// parameter controls whether the dialog offers a none choice.
    /// </summary>
    public async Task<bool> ShowPricePrompt(bool showNoneOption = true)
    {
        var dialog = await DialogService.Show<PricePromptDialog>(Loc.GetDialogPricePromptTitle(), 
                                                                 parameters => parameters.Add("ShowNoneOption", showNoneOption), 
                                                                 options => { options.AddPrimaryFooterButton(DialogService.Confirm); }).Result;

        // A missing dialog result is treated as not confirmed, so the method only returns true on
        // an explicit confirmation.
        return dialog?.HasConfirmed ?? false;
    }
#endif
}
