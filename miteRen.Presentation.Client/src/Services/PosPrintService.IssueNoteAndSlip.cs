/*
 * Prints two invoice documents, an issue note and a POS slip, on a configured point-of-sale
 * printer. Each method first resolves the printer from GetPrinters, using the first one when no id
 * is given, and reads its JSON settings for paper type and line width. It then picks a report
 * layout and calls SetPrinter. Printers with the WINDOWS driver go through PrintXtraReport and all
 * others take an ESC path. Failures are rewrapped as UserFriendlyException, except that
 * PrintIssueNote lets InvalidPrinterException through unchanged.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using miteRen.Common;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Reporting;

namespace miteRen.Presentation.Client.Services
{
    public partial class PosPrintService : IPosPrintService
    {
        public async Task PrintIssueNote(string printerId, InvoiceDto data, bool addCopyWatermark, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printReason, bool waitForPrint)
        {
            try
            {
                // Null data, or an invoice with no item flagged for the issue note, returns
                // without printing and without invoking either callback.
                if (data != null && data.Items.Any(item => item.PrintOnIssueNote))
                {
                    var printers = await GetPrinters();

                    if (string.IsNullOrEmpty(printerId))
                    {
                        // First throws when the printer list is empty, and the lookup below throws
                        // when no printer matches the id; both errors reach the catch block.
                        printerId = printers.First().Id;
                    }

                    var hardware = printers.First(w => w.Id == printerId);

                    var settings =
                        System.Text.Json.JsonSerializer.Deserialize<PosHardwarePrinterSettings>(hardware.Settings);

                    // When Settings deserializes to null, the paper type is treated as A4.
                    PaperType paperType = settings?.PrintType ?? PaperType.A4;
                    string fallbackReportId = paperType != PaperType.ROLLPAPER
                        ? ParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty
                        : ParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty;

                    // The layout is searched in three tiers: an issue-note report for this paper
                    // type, then any issue-note report, then the default invoice report for the
                    // paper type. For example, a ROLLPAPER printer that only has an A4 issue-note
                    // report gets that A4 layout in the second tier, before the roll default is
                    // ever tried.
                    var reportEntity = (await GetReportModels(w => w.ReportType == ReportType.IssueNote && w.PaperType == paperType))
                                           .FirstOrDefault() ??
                                       (await GetReportModels(w => w.ReportType == ReportType.IssueNote))
                                       .FirstOrDefault() ??
                                       (await GetReportModels(w => w.Id == fallbackReportId))
                                       .FirstOrDefault();
                    if (reportEntity is not null)
                    {
                        // A stored report with empty Json falls back to a generated default
                        // invoice layout at the printer's line width, or 42 characters when no
                        // settings are available.
                        var reportJson = string.IsNullOrEmpty(reportEntity.Json) ? GetDefaultInvoiceReport(settings?.LineCharCount ?? 42) : reportEntity.Json;

                        var report = System.Text.Json.JsonSerializer.Deserialize<PosReportModel>(reportJson);

                        if (report != null)
                        {
                            // DeserializeLines runs before either print path uses the report
                            // model.
                            report.DeserializeLines();

                            if (hardware.PrinterDriverId == Device.Common.PrinterDriver.WINDOWS)
                            {
                                SetPrinter(hardware);

                                var reportData = await GetIssueNote(report, data, addCopyWatermark);

                                // If GetIssueNote returns null, nothing is printed and neither
                                // callback fires.
                                if (reportData != null)
                                {
                                    await PrintXtraReport(reportData, data.Id, DocumentType.Invoice, onPrintFinished, onPrintingFailed, false, printReason, waitForPrint);
                                }
                            }
                            else
                            {
                                SetPrinter(hardware);

                                await PrintESCReport(report, data, onPrintFinished, onPrintingFailed, false, printReason, waitForPrint, true);
                            }
                        }
                    }
                    else
                    {
                        // This is thrown inside the try block, so callers receive it as a
                        // UserFriendlyException carrying this localized message.
                        throw new Exception(Loc.GetPosHardwareNoReportFound());
                    }
                }
            }
            catch (Exception e)
            {
                if(e is InvalidPrinterException)
                {
                    // A bare rethrow keeps the original exception type and stack trace, so callers
                    // can still catch InvalidPrinterException specifically.
                    throw;
                }
                else
                {
                    throw new UserFriendlyException(e.Message, "Error printing");
                }
            }
        }

        public async Task PrintPosSlip(string printerId, string reportId, InvoiceDto? data, Func<Task> onPrintingFailed, bool issuer, bool waitForPrint)
        {
            try
            {
                if (data == null)
                {
                    return;
                }

                var printers = await GetPrinters();

                if (string.IsNullOrEmpty(printerId))
                {
                    printerId = printers.First().Id;
                }

                var hardware = printers.Where(w => w.Id == printerId).First();
                var settings =
                    System.Text.Json.JsonSerializer.Deserialize<PosHardwarePrinterSettings>(hardware.Settings);

                // The slip uses the caller's reportId and only falls back to a default when it is
                // empty. With null settings the check fails, so the A4 default is chosen.
                if (string.IsNullOrEmpty(reportId))
                {
                    if (settings?.PrintType == PaperType.ROLLPAPER)
                    {
                        reportId = ParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty;
                    }
                    else
                    {
                        reportId = ParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty;

                    }
                }

                // There is only one lookup; if no report has this id, the method ends without
                // printing and without calling onPrintingFailed.
                var reportEntity = (await GetReportModels(w => w.Id == reportId)).FirstOrDefault();

                if (reportEntity != null)
                {
                    var report = System.Text.Json.JsonSerializer.Deserialize<PosReportModel>(string.IsNullOrEmpty(reportEntity.Json) ? GetDefaultInvoiceReport(settings?.LineCharCount ?? 42) : reportEntity.Json);

                    if (report is not null && hardware is not null)
                    {
                        if (hardware.PrinterDriverId == Device.Common.PrinterDriver.WINDOWS)
                        {
                            SetPrinter(hardware);
                            var reportData = await GetPosSlip(report, data, issuer);
                            if (reportData != null)
                            {
                                // There is no completion callback here, so a no-op task is passed
                                // and the print reason is empty.
                                await PrintXtraReport(reportData, data.Id, DocumentType.Invoice, () => Task.CompletedTask, onPrintingFailed, false, "", waitForPrint);
                            }
                        }
                        else
                        {
                            SetPrinter(hardware);
                            await PrintESCPosSlip(report, data, onPrintingFailed, issuer, waitForPrint);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, including InvalidPrinterException, is wrapped here, unlike in
                // PrintIssueNote.
                throw new UserFriendlyException(e.Message, "Error printing");
            }
        }
    }
}
