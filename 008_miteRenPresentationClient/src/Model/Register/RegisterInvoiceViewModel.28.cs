using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using DevExpress.Data;
using Microsoft.AspNetCore.Components;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Currency;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Estimate;
using miteRen.Common.DTOs.Document.FURS;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Dto.PriceList;
using miteRen.Common.Dto.PriceList.PriceListAssignment;
using miteRen.Common.Dto.PriceList.PriceListItemAssignment;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Document;
using miteRen.Common.Enumerations.Payments;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.Models.Loyality;
using miteRen.Common.Models.Loyality.Transaction;
using miteRen.Common.TableFilter;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Drawer.Interfaces;
using miteRen.Core.Application.Client.Features.Estimate.Services;
using miteRen.Core.Application.Client.Features.FURS.Services;
using miteRen.Core.Application.Client.Features.FURS.Services.Interfaces;
using miteRen.Core.Application.Client.Features.Invoices.Services;
using miteRen.Core.Application.Client.Features.Item.Queries.Responses;
using miteRen.Core.Application.Client.Features.Item.Services;
using miteRen.Core.Application.Client.Features.ItemTaxType.Services;
using miteRen.Core.Application.Client.Features.LastCritical.Interfaces;
using miteRen.Core.Application.Client.Features.Loyality.Interfaces;
using miteRen.Core.Application.Client.Features.Payment.Interfaces;
using miteRen.Core.Application.Client.Features.PaymentMethod.Services;
using miteRen.Core.Application.Client.Features.POS.Models;
using miteRen.Core.Application.Client.Features.POS.Services;
using miteRen.Core.Application.Client.Features.Printer.Services;
using miteRen.Core.Application.Client.Features.ProForma.Services;
using miteRen.Core.Application.Client.Features.RegisterData.Responses.Invoice;
using miteRen.Core.Application.Client.Features.SystemTarget.Interfaces;
using miteRen.Core.Application.Client.Features.Tax.Services;
using miteRen.Core.Application.Client.Features.TCRDiscounts.Services;
using miteRen.Core.Application.Client.Features.Telemetry.Services;
using miteRen.Core.Application.Client.Features.VatRate.Services;
using miteRen.Core.Application.Client.Infrastructure.Services.Interfaces;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Enums.FURS;
using miteRen.Core.Domain.Enums;
using miteRen.Core.Domain.Enums.Document;
using miteRen.Device.Common.Printer;
using miteRen.gRPC;
using miteRen.Presentation.Client.Constants;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Exceptions;
using miteRen.Presentation.Client.Model.Location;
using miteRen.Presentation.Client.Shared.Components.Column.Base;
using miteRen.Presentation.Client.Shared.Components.CriticalLogData;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.Item.Base;
using miteRen.Presentation.Client.Shared.Components.Register.Payment.Base;
using miteRen.Presentation.Client.States.LocationInformation;
using miteRen.Presentation.Client.States.Terminal;
using miteRen.Presentation.Client.State.Login;
using miteRen.Presentation.Client.State.LoginPOS;
using miteRen.Presentation.Client.State.Register;
using miteRen.Presentation.Client.State.SyncState;
using miteRen.Presentation.Client.State.SettingState;
using static miteRen.Common.Extensions.FiscalizationExtensions;
using miteRen.Presentation.Client.Constants.Events;
using Telerik.Blazor;
using miteRen.Presentation.Client.Shared.Components.PaymentResult;
using miteRen.Presentation.Client.Shared.Components.PaymentResult.Base;
using miteRen.Device.Common.Display;
using miteRen.Presentation.Client.Shared.Components.Register.Payment;
using miteRen.Presentation.Client.Model.Cash;
using miteRen.Core.Application.Client.Features.BarcodeScanner.Services.Interfaces;
using miteRen.Presentation.Client.Services.Interfaces;
using miteRen.Presentation.Client.Shared.Components.Column.Item.Register;
using miteRen.Presentation.Client.Shared.Components.Column.Item.Register.Base;
using miteRen.Common.State.Device;
using miteRen.Common.State.PartnerAssignment;
using miteRen.Common.State.PriceOverride;
using miteRen.Common.State.PriceOverride.BestDeal.Base;
using miteRen.Core.Application.Client.Features.Telemetry.Service.Models;
using miteRen.Presentation.Client.Model.Partner;

namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// The <see cref="RegisterInvoiceViewModel"/> is a view model designed to encapsulate the display and control logic that pertains to the Pos Register Invoice screen. This includes
/// managing the data associated with the invoice, calculating pertinent valuesand handling user interactions.
/// </summary>
public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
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
}
