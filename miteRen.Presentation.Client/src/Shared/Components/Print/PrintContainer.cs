/*
 * Turns invoices, issue notes, delivery notes, gift card sales, inventory lists and plain text
 * into printed slips or PDF previews, handing rendering and device output to the injected POS
 * print service. Most document prints go through PrintAction, which picks a printer from an
 * explicit id, the default settings or the first printer of the needed paper type. It then passes
 * that printer and its deserialized settings to a callback supplied by the caller. The PDF paths
 * render DevExpress reports, pad them, merge their pages and show the result in a viewer dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.UI.Helpers;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Reporting.Reports;

namespace miteRen.Presentation.Client.Shared.Components.Print
{
    /// <summary>
    /// Blazor component with no visible UI of its own: its public methods are called by other
    /// components to print, and its render output only provides a browser download helper.
    /// </summary>
    public class PrintContainer : ComponentBase
    {
        [Inject]
        private miteRen.Common.Interfaces.ICommonParametersLoader CommonParametersLoader { get; set; }

        [Inject]
        private IMediator Mediator { get; set; }

        [Inject]
        private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; }

        /// <summary>
        /// Used only to call the downloadFileFromStream function that BuildRenderTree defines.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private miteRen.Presentation.Client.Services.Dialog.IDialogProxyService PrintDialogService { get; set; }

        [Inject]
        private miteRen.Common.UI.Services.Dialog.ISDialogService dialogService { get; set; }

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Every print, PDF render and printer lookup in this component is delegated to this
        /// service.
        /// </summary>
        [Inject]
        private miteRen.Core.Application.Client.Services.IPosPrintService printService { get; set; }

        /// <summary>
        /// Emits an empty div plus a script that defines window.downloadFileFromStream, so the
        /// function exists once this component has rendered; the inventory viewer's download
        /// callback depends on it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div></div>\r\n");
            // The script reads the .NET stream reference into a Blob, clicks a temporary anchor to
            // download it under fileName, then revokes the object URL.
            builder.AddMarkupContent(1, "<script>\r\n" +
                "    window.downloadFileFromStream = async (fileName, contentStreamReference) => {\r\n" +
                "    const arrayBuffer = await contentStreamReference.arrayBuffer();\r\n" +
                "    const blob = new Blob([arrayBuffer]);\r\n" +
                "    const url = URL.createObjectURL(blob);\r\n" +
                "    const anchorElement = document.createElement('a');\r\n" +
                "    anchorElement.href = url;\r\n" +
                "    anchorElement.download = fileName ?? '';\r\n" +
                "    anchorElement.click();\r\n" +
                "    anchorElement.remove();\r\n" +
                "    URL.revokeObjectURL(url);\r\n" +
                "    }\r\n" +
                "</script>");
        }

        /// <summary>
        /// A null invoice is ignored without error; otherwise the slip goes to the printer and
        /// report named in the default settings, not through PrintAction's printer resolution.
        /// </summary>
        public async Task PrintIssuerSlips(InvoiceDto Invoice, Func<Task> onPrintingFailed, bool waitForPrint = false)
        {
            if(Invoice is not null)
            {
                // Items are sorted by ConsecutiveNr before every print so the lines come out in
                // entry order; the list on the passed DTO itself is replaced.
                Invoice.Items = Invoice.Items.OrderBy(x => x.ConsecutiveNr).ToList();

                var Settings = await printService.GetDefaultSettings();

                await printService.PrintPosSlip(Invoice, onPrintingFailed, true, Settings.SelectedPrinter, Settings.SelectedReport, waitForPrint);
            }
        }

        /// <summary>
        /// Empty printer and report ids are passed, leaving the choice of both to the print
        /// service.
        /// </summary>
        public Task PrintTextSlip(string Slip, Func<Task> onPrintingFailed, bool waitForPrint = false)
        {
            return printService.PrintPosSlip(Slip, onPrintingFailed, "", "", waitForPrint);
        }

        /// <summary>
        /// Prints an invoice on the printer PrintAction resolves, using the roll-paper default
        /// report for roll-paper printers and the A4 default report for any other paper type.
        /// </summary>
        public async Task Print(InvoiceDto Invoice, Func<Task> onPrintingFinished, Func<Task> onPrintingFailed, string printerId = "", string printReason = "", bool waitForPrint = false)
        {
            try
            {
                if (Invoice is not null)
                {
                    Invoice.Items = Invoice.Items.OrderBy(x => x.ConsecutiveNr).ToList();

                    await PrintAction<InvoiceDto>(Invoice,
                        async (PosHardware, PrinterSettings, PrintReason) =>
                        {
                            // If the chosen default report id is null, an empty string is passed
                            // on instead.
                            string printReport = string.Empty;

                            if (PrinterSettings.PrintType == miteRen.Common.Enumerations.Report.PaperType.ROLLPAPER)
                            {
                                printReport = CommonParametersLoader.DefaultReports.DefaultInvoiceReport;
                            }
                            else
                            {
                                printReport = CommonParametersLoader.DefaultReports.DefaultA4InvoiceReport;
                            }

                            if (PosHardware is null)
                            {
                                if (Invoice is not null)
                                {
                                    await printService.PrintInvoice(Invoice, onPrintingFinished, onPrintingFailed, PosHardware?.Id ?? string.Empty, printReport ?? string.Empty, false, PrintReason, waitForPrint);
                                }
                            }
                            else
                            {
                                if (Invoice is not null)
                                {
                                    await printService.PrintInvoice(Invoice, onPrintingFinished, onPrintingFailed, PosHardware?.Id ?? string.Empty, printReport ?? string.Empty, false, PrintReason, waitForPrint);
                                }
                            }
                        }, printerId, printReason);

                }
            }
            catch (Exception e)
            {
                // InvalidPrinterException is rethrown as is so callers can tell a printer fault
                // apart; every other exception is wrapped in a UserFriendlyException carrying the
                // same message.
                if (e is System.Drawing.Printing.InvalidPrinterException)
                {
                    throw e;
                }

                throw new UserFriendlyException(e.Message, "Error printing");
            }
        }

        /// <summary>
        /// Does nothing when the invoice is null or none of its items is flagged PrintOnIssueNote;
        /// otherwise it forwards the printer id, reason and copy-watermark flag to the print
        /// service unchanged.
        /// </summary>
        public Task PrintIssueNote(InvoiceDto Invoice, Func<Task> onPrintingFinished, Func<Task> onPrintingFailed, string printerId = "", string printReason = "", bool waitForPrint = false, bool addCopyWatermark = false)
        {
            if (Invoice is null || !Invoice.Items.Any(item => item.PrintOnIssueNote))
                return Task.CompletedTask;

            Invoice.Items = Invoice.Items.OrderBy(x => x.ConsecutiveNr).ToList();
            return printService.PrintIssueNote(Invoice, onPrintingFinished, onPrintingFailed, printerId, printReason, waitForPrint: waitForPrint, addCopyWatermark: addCopyWatermark);
        }

        /// <summary>
        /// Renders the invoice to PDF bytes without printing it and returns an empty array for a
        /// null invoice.
        /// </summary>
        public async Task<byte[]> GetReportBytes(InvoiceDto Invoice, string printerId = "", string printReason = "")
        {
            if (Invoice is not null)
            {
                // The result is discarded; only the call itself is made before the printer lookup.
                await printService.GetDefaultSettings();

                PosHardwareDto? PrinterSettingData = null;
                // A failing printer lookup is swallowed, leaving PrinterSettingData null so the
                // report choice falls back to settings parsed from "{}".
                try
                {
                    PrinterSettingData = (await printService.GetPrinters()).FirstOrDefault(f => f.Id.Equals(printerId));
                }
                catch
                {
                }

                var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(PrinterSettingData?.Settings ?? "{}");
                // A4 is assumed only when deserialization yields null; any paper type other than
                // ROLLPAPER selects the A4 default report.
                var paperType = printerSettings?.PrintType ?? miteRen.Common.Enumerations.Report.PaperType.A4;
                string? selectedReport = paperType == miteRen.Common.Enumerations.Report.PaperType.ROLLPAPER
                    ? CommonParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty
                    : CommonParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty;

                return await printService.PrintInvoiceToPdf(Invoice, printerId, selectedReport, false, printReason);
            }

            return [];
        }

        /// <summary>
        /// Builds one PDF from the invoice plus optional POS customer slip, merchant slip and issue
        /// note, then shows it in a viewer dialog. A null invoice, or no invoice report model at
        /// all, returns before anything is shown.
        /// </summary>
        public async Task PrintAsPdf(InvoiceDto Invoice, string printerId = "", string printReason = "", bool includeSeparatePosSlip = false, bool includeMerchantSlip = false, bool includeIssueNote = false)
        {
            if (Invoice is null)
                return;

            var pdf = new List<byte>();

            // Unlike GetReportBytes, a failure here propagates to the caller.
            var PrinterSettingData = (await printService.GetPrinters()).FirstOrDefault(f => f.Id.Equals(printerId));
            var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(PrinterSettingData?.Settings ?? "{}");
            var paperType = printerSettings?.PrintType ?? miteRen.Common.Enumerations.Report.PaperType.A4;
            string selectedReport = paperType == miteRen.Common.Enumerations.Report.PaperType.ROLLPAPER
                ? CommonParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty
                : CommonParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty;

            // Load all reports and find the right model
            var reportModels = await printService.GetReportModels();
            // Report model lookup falls back in three steps: the exact default report id, then any
            // invoice report for the same paper type, then any invoice report at all.
            var invoicePosReport = reportModels.FirstOrDefault(f => f.Id == selectedReport)
                ?? reportModels.FirstOrDefault(f => f.ReportType == miteRen.Common.Enumerations.Report.ReportType.Invoice && f.PaperType == paperType)
                ?? reportModels.FirstOrDefault(f => f.ReportType == miteRen.Common.Enumerations.Report.ReportType.Invoice);

            if (invoicePosReport is null)
                return;

            // This model is also reused for the slips, and for the issue note when no issue note
            // report exists.
            var invoiceReportModel = printService.GetModel(invoicePosReport);

            var reports = new List<DevExpress.XtraReports.UI.XtraReport>();

            // Render invoice report
            Invoice.Items = Invoice.Items.OrderBy(x => x.ConsecutiveNr).ToList();
            // Invoice items were sorted just before this so the rendered lines follow
            // ConsecutiveNr.
            var invoiceReport = await printService.GetReport(invoiceReportModel, Invoice, false);
            if (invoiceReport is not null)
            {
                // Each report is padded before it is added, so all merged pages share the same
                // extra width and margins.
                ApplyInvoicePdfPadding(invoiceReport);
                reports.Add(invoiceReport);
            }

            // Render separate POS slip (CustomerSlip)
            if (includeSeparatePosSlip && !string.IsNullOrEmpty(Invoice.PosTerminalSlip) && !Invoice.PosTerminalSlip.Equals("[]"))
            {
                // A customer slip of "[]" is treated like an empty one and skipped, just as null
                // or empty strings are.
                var posSlipReport = await printService.GetPosSlip(invoiceReportModel, Invoice, true);
                if (posSlipReport is not null)
                {
                    ApplyInvoicePdfPadding(posSlipReport);
                    reports.Add(posSlipReport);
                }
            }

            // Render Merchant slip
            if (includeMerchantSlip && !string.IsNullOrEmpty(Invoice.PosTerminalMerchantSlip))
            {
                // The merchant slip is rendered from its raw text rather than from the whole
                // invoice.
                var merchantReport = await printService.GetPosSlip(invoiceReportModel, Invoice.PosTerminalMerchantSlip);
                if (merchantReport is not null)
                {
                    ApplyInvoicePdfPadding(merchantReport);
                    reports.Add(merchantReport);
                }
            }

            // Render issue note if requested and items have PrintOnIssueNote
            if (includeIssueNote && Invoice.Items.Any(item => item.PrintOnIssueNote))
            {
                // The issue note prefers a report matching the paper type, then any issue note
                // report, then the invoice model.
                var issueNoteReportModel = reportModels.FirstOrDefault(f => f.ReportType == miteRen.Common.Enumerations.Report.ReportType.IssueNote && f.PaperType == paperType)
                    ?? reportModels.FirstOrDefault(f => f.ReportType == miteRen.Common.Enumerations.Report.ReportType.IssueNote);

                var issueModel = issueNoteReportModel is not null ? printService.GetModel(issueNoteReportModel) : invoiceReportModel;
                var issueReport = await printService.GetIssueNote(issueModel, Invoice, false);
                if (issueReport is not null)
                {
                    ApplyInvoicePdfPadding(issueReport);
                    reports.Add(issueReport);
                }
            }

            // Documents must be created before their pages exist, so this loop has to run before
            // the pages are merged.
            foreach (var report in reports)
            {
                await report.CreateDocumentAsync();
            }

            // Use first report as base, merge others into it
            if (reports.Count > 1)
            {
                // Pages of the second and later reports are appended to the first report, whose
                // printing system then holds the whole document in list order: invoice, customer
                // slip, merchant slip, issue note.
                for (int i = 1; i < reports.Count; i++)
                {
                    reports[0].PrintingSystem.Pages.AddRange(reports[i].PrintingSystem.Pages.ToArray());
                }
            }

            // Export merged document to PDF
            if (reports.Count > 0)
            {
                // If the invoice report itself was not rendered, the first slip becomes the base
                // document and no print copy is recorded.
                using var stream = new MemoryStream();
                await reports[0].ExportToPdfAsync(stream);
                pdf.AddRange(stream.ToArray());
                // A print copy is recorded for the invoice id and reason only after a successful
                // export that includes the invoice report.
                if(invoiceReport != null)
                    await printService.AddInvoicePrintCopy(Invoice.Id, printReason);
            }


            if (pdf.Any())
            {
                // The viewer receives the PDF bytes and, when settings were parsed, the paper
                // type; A4 output gets a narrower 50vw dialog. The method returns only once the
                // dialog closes.
                var dialog = dialogService.Show<miteRen.Common.UI.Shared.Components.ReportPdfViewer>(Loc.GetPrintDialogReportDialog(),
                    parameters => {
                        parameters.Add("PdfData", pdf.ToArray());
                        if(printerSettings != null)
                            parameters.Add("PaperType", printerSettings.PrintType);
                    },
                    d =>
                    {
                        d.AddCancelButton();
                        d.Height = "90vh";
                        if (printerSettings?.PrintType == miteRen.Common.Enumerations.Report.PaperType.A4)
                            d.Width = "50vw";
                    });
                await dialog.Result;
            }
        }

        /// <summary>
        /// Adds 100 to the page width and 50 to each margin. Left and right together also grow by
        /// 100, so the printable width stays the same: a page of width 300 with margins 10 and 10
        /// becomes 400 with 60 and 60, still leaving 280 for content.
        /// </summary>
        private static void ApplyInvoicePdfPadding(DevExpress.XtraReports.UI.XtraReport report)
        {
            report.PageWidth += 100;
            report.Margins.Right += 50;
            report.Margins.Left += 50;
            report.Margins.Top += 50;
            report.Margins.Bottom += 50;
        }

        /// <summary>
        /// An empty list does nothing. Otherwise it renders the inventory report to PDF and opens a
        /// viewer with download and print callbacks, returning when that dialog closes.
        /// </summary>
        public async Task PrintAsPdfA4(List<InventoryWeightDto> inventories)
        {
            miteRen.Common.UI.Services.Dialog.ISDialogReference? dialog =null;
            // Kept in the enclosing scope so the local print function can send the same rendered
            // report to a printer.
            InventoryReport inventoryReport=null;
            if (inventories.Any())
            {
                inventoryReport = await printService.PrintInventoryReportToPdf(inventories);

                using var ms = new MemoryStream();
                await inventoryReport.ExportToPdfAsync(ms);

                List<byte> pdf = new List<byte>();
                pdf.AddRange(ms.ToArray());

                if (pdf.Any())
                {
                    // The dialog reference is assigned before awaiting its result, so the print
                    // callback, which can only run while the dialog is open, can close it.
                    dialog = dialogService.Show<miteRen.Common.UI.Shared.Components.ReportPdfViewer>(Loc.GetPrintDialogReportDialog(),
                        parameters => {
                            parameters.Add("PdfData", pdf.ToArray());
                            parameters.Add("PaperType", miteRen.Common.Enumerations.Report.PaperType.A4);
                            parameters.Add("PrintEnabled", true);
                            parameters.Add("DownloadCallback", EventCallback.Factory.Create(this, async () =>
                            {
                                // The stream reference is created with leaveOpen false, so
                                // disposing it also disposes this stream once the browser download
                                // has read it.
                                var stream = new MemoryStream(pdf.ToArray());
                                var fileName = $"{Loc.GetReportsInventoryTitle()}.pdf";
                                using var streamRef = new DotNetStreamReference(stream, false);
                                await JS.InvokeVoidAsync("downloadFileFromStream", fileName, streamRef);

                            }));
                            parameters.Add("PrintCallback", EventCallback.Factory.Create(this, async () =>
                            {
                                // The print button sends the already rendered inventoryReport to a
                                // printer; the byte array passed here is not read by the local
                                // function.
                                await DownloadInventoryReportAndPrintAfter(pdf.ToArray());

                            }));
                        },
                        d =>
                        {
                            d.AddCancelButton(null);
                            d.Height = "90vh";
                            d.Width = "50vw";
                        });
                    await dialog.Result;
                }
            }

            // Prints the inventory report on an A4 printer: it shows an error when there is none,
            // prints directly when there is exactly one, and asks the user to choose when there
            // are several.
            async Task DownloadInventoryReportAndPrintAfter(byte[] data)
            {
                try
                {
                    // A printer counts as A4 only if its Settings deserialize to a non-null object
                    // with PrintType A4.
                    var a4Printers = (await printService.GetPrinters()).Where(f => {
                        var setting = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(f.Settings);
                        if (setting == null) { return false; }
                        return setting.PrintType == miteRen.Common.Enumerations.Report.PaperType.A4;
                    }).ToList();

                    if(a4Printers.Count < 1)
                    {
                        var opt = await PrintDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetReportsNoA4(), "OK");
                    }
                    else if (a4Printers.Count == 1)
                    {
                        await printService.PrintXtraReport(inventoryReport, a4Printers.FirstOrDefault()?.Id ?? string.Empty);
                    }
                    else
                    {
                        // The selector dialog's returned Data is turned into a string and used as
                        // the printer id; a cancelled selection prints nothing.
                        var diag = dialogService.Show<PrinterSelectorDialogContent>(Loc.GetReportsSelectPrinter(),
                            p => p.Add("Printers", a4Printers),
                            opt =>
                            {
                                opt.AddConfirmCancelButton();
                            }).Result;
                        var res = await diag;
                        if (res.HasConfirmed)
                        {
                            await printService.PrintXtraReport(inventoryReport, res.Data?.ToString() ?? string.Empty);
                        }
                    }

                    // The viewer is closed after every branch that completes, including the
                    // no-printer message.
                    if (dialog != null)
                    {
                        dialog.Close();
                    }
                }
                catch
                {
                    // Any failure in this flow, including a JSON or printing error, is reported
                    // with the connection error message rather than being rethrown.
                    var opt = await PrintDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetExceptionAdminConnectionErrror(), "OK");
                }
            }
        }

        /// <summary>
        /// Uses PrintAction with no printer id, so the default settings' selected printer or else
        /// the first roll-paper printer is used.
        /// </summary>
        public async Task PrintGiftCardRecepit(GiftCardSaleDto GiftCard, Func<Task> onPrintingFinished, Func<Task> onPrintingFailed, bool forceShow = false)
        {
            try
            {
                if (GiftCard is not null)
                {
                    await PrintAction<GiftCardSaleDto>(GiftCard,
                        async (PosHardware, PrinterSettings, PrintReason) =>
                        {
                            if (PosHardware is null)
                            {
                                return;
                            }

                            await printService.PrintGiftCardRecepit(GiftCard, onPrintingFinished, onPrintingFailed, PosHardware.Id);
                        });
                }
            }
            catch (Exception e)
            {
                throw new UserFriendlyException(e.Message, "Error printing");
            }
        }

        /// <summary>
        /// Prints a delivery note with the default delivery note report, requiring an A4 printer
        /// except on mobile, and then triggers delivery note synchronization.
        /// </summary>
        public async Task PrintDeliveryNote(DeliveryNoteDto DeliveryNote, Func<Task> onPrintingFinished, Func<Task> onPrintingFailed, string printerId = "", string printReason = "", bool forceShow = false)
        {
            try
            {
                if (DeliveryNote is not null)
                {
                    DeliveryNote.Items = DeliveryNote.Items.OrderBy(x => x.ConsecutiveNr).ToList();

                    await PrintAction<DeliveryNoteDto>(DeliveryNote,
                        async (PosHardware, PrinterSettings, PrintReason) =>
                        {
                            if (forceShow || PosHardware is null)
                            {
                                if (DeliveryNote is not null)
                                {
                                    await printService.PrintDeliveryNote(DeliveryNote, onPrintingFinished, onPrintingFailed, PosHardware?.Id ?? string.Empty, CommonParametersLoader.DefaultReports.DefaultDeliveryNoteReport ?? string.Empty, false, PrintReason);
                                }
                            }
                            else
                            {
                                if (DeliveryNote is not null)
                                {
                                    await printService.PrintDeliveryNote(DeliveryNote, onPrintingFinished, onPrintingFailed, PosHardware.Id, CommonParametersLoader.DefaultReports.DefaultDeliveryNoteReport ?? string.Empty, false, PrintReason);
                                }
                            }

                            // The synchronization command is sent through MediatR only after the
                            // print call returns without throwing.
                            SynchronizationDeliveryNoteTriggerCommand command = new SynchronizationDeliveryNoteTriggerCommand();
                            await Mediator.Send(command);
                        }, printerId, printReason, forceShow: forceShow, requireA4: !MobileHelper.IsMobile);
                }
            }
            catch (Exception e)
            {
                throw new UserFriendlyException(e.Message, "Error printing");
            }
        }


        /// <summary>
        /// Resolves the printer for a document and then runs the callback with that printer, its
        /// parsed settings and printReason. Every exception other than InvalidPrinterException
        /// comes back wrapped in a UserFriendlyException.
        /// </summary>
        private async Task PrintAction<T>(T Document, Func<PosHardwareDto?, PosHardwarePrinterSettings, string, Task> PrintAction, string printerId = "", string printReason = "", bool forceShow = false, bool requireA4 = false) where T : DocumentHeadDto
        {
            try
            {
                if (Document is not null)
                {
                    var Settings = await printService.GetDefaultSettings();
                    // The default selected printer only fills in an empty printerId; an explicit
                    // id always wins.
                    if (Settings != null && !string.IsNullOrEmpty(Settings.SelectedPrinter) && string.IsNullOrEmpty(printerId))
                    {
                        printerId = Settings.SelectedPrinter;
                    }

                    PosHardwareDto? PosHardware = null;

                    var Printers = await printService.GetPrinters();
                    // With no id at all, the first printer whose settings say ROLLPAPER is used.
                    if (string.IsNullOrEmpty(printerId))
                    {
                        PosHardware = Printers.FirstOrDefault(f =>
                        {
                            var setting = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(f.Settings);
                            if (setting == null) { return false; }
                            return setting.PrintType == miteRen.Common.Enumerations.Report.PaperType.ROLLPAPER;
                        });
                    }
                    else
                    {
                        // An id that matches no printer leaves PosHardware null, but "{}" still
                        // parses to settings. This means the A4 fallback below runs only when
                        // requireA4 is set and that parsed paper type is not A4.
                        PosHardware = Printers.FirstOrDefault(f => f.Id.Equals(printerId));
                        var settings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(PosHardware?.Settings ?? "{}");

                        // Example: with requireA4 true and a roll-paper printer selected, the
                        // first A4 printer replaces it; if there is no A4 printer, PosHardware
                        // becomes null.
                        if (settings == null || (requireA4 && settings.PrintType != miteRen.Common.Enumerations.Report.PaperType.A4))
                        {
                            PosHardware = Printers.FirstOrDefault(f =>
                            {
                                var setting = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(f.Settings);
                                if (setting == null) { return false; }
                                return setting.PrintType == miteRen.Common.Enumerations.Report.PaperType.A4;
                            });
                        }
                    }


                    var PrinterSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(PosHardware?.Settings ?? "{}") ?? new PosHardwarePrinterSettings();

                    // When no printer is found the user sees the no-A4-printer message, and the
                    // exception thrown next is caught below and rewrapped as a
                    // UserFriendlyException.
                    if (PosHardware is null)
                    {
                        await PrintDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetPosHardwareNoA4Printer(), "OK");
                        throw new Exception(Loc.GetPosHardwareNoA4Printer());
                    }

                    if (PrinterSettings is null)
                    {
                        throw new InvalidOperationException("Invalid printer settings");
                    }


                    // Inside this callback, PosHardware is never null because the null case has
                    // already thrown.
                    await PrintAction(PosHardware, PrinterSettings, printReason);
                }
            }
            catch (Exception e)
            {
                if (e is System.Drawing.Printing.InvalidPrinterException)
                {
                    throw;
                }

                throw new UserFriendlyException(e.Message, "Error printing");
            }
        }

        /// <summary>
        /// Returns this component instance itself as the component data.
        /// </summary>
        public async Task<object> GetComponentData() => await Task.FromResult<object>(this);

        /// <summary>
        /// Always reports the component as valid.
        /// </summary>
        public Task<bool> IsValid() => Task.FromResult(true);
    }
}
