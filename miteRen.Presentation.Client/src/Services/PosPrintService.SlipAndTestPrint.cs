/*
 * Prints slips on configured POS printers by resolving a printer and a stored report layout, then
 * sending the job down one of two paths chosen by the printer's driver: ESC/POS, or a DevExpress
 * Xtra report. PrintA4Report takes ids and falls back to the first printer and a default report
 * chosen by paper type. TestPrint picks a RegisterFinish layout that matches the printer's paper
 * type and prints it with default data. Both methods call SetPrinter before printing, and
 * TestPrint then reads the Printer and Emitter it leaves set.
 */
using miteRen.Device.Common;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Reporting;
using System.Text.Json;
using System.Text.Json.Serialization;
using miteRen.Common;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Logger;
using miteRen.Presentation.Client.Extensions;
using DevExpress.XtraReports.UI;

namespace miteRen.Presentation.Client.Services;

/// <summary>
/// Service for printing operations
/// </summary>
public partial class PosPrintService : IPosPrintService
{
	public async Task PrintA4Report(string printerId, string reportId, string SerializedSlip, Func<Task> onPrintingFailed, bool waitForPrint)
	{
        try
        {
            // An empty printerId selects the first printer. First throws if no printers exist, and
            // that exception is rewrapped by the catch below.
            var printers = await GetPrinters();
            if (string.IsNullOrEmpty(printerId))
                printerId = printers.First().Id;

            // An id with no matching printer also throws here rather than yielding null.
            var printer = printers.Where(x => x.Id == printerId).First();
            var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printer.Settings);
            if (string.IsNullOrEmpty(reportId))
            {
                // Null settings or any paper type other than A4 both fall to the roll-paper
                // invoice default. A missing default becomes an empty id.
                reportId =
                    printerSettings?.PrintType == PaperType.A4
                    ? ParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty
                    : ParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty;
            }
            // When no report matches, the method returns without printing and without calling
            // onPrintingFailed.
            var posReport = (await GetReportModels(x => x.Id == reportId)).FirstOrDefault();
            if (posReport != null)
            {
                var reportModel = JsonSerializer.Deserialize<PosReportModel>(posReport.Json);
                if (reportModel != null && printer != null)
                {
                    if (printer.PrinterDriverId != Device.Common.PrinterDriver.ESCPOS)
                    {
                        // Xtra Print
                        SetPrinter(printer);
                        var report = await GetPosSlip<ReportInvoiceData, ReportInvoiceItem>(reportModel, SerializedSlip);

                        if (report != null)
                        {
                            // The success callback does nothing, while onPrintingFailed and
                            // waitForPrint are passed through from the caller.
                            await PrintXtraReport(report, string.Empty, default, () => Task.CompletedTask, onPrintingFailed, false, string.Empty, waitForPrint);
                        }
                    }
                    else
                    {
                        //ESC/POS
                        SetPrinter(printer);
                        // Both branches call SetPrinter first, so the ESC/POS printing works with
                        // the printer just resolved.
                        await PrintESCPosSlip(reportModel, SerializedSlip, onPrintingFailed, waitForPrint);
                    }
                }
            }
        }
        catch(Exception ex)
        {
            // Any failure, including a missing printer or bad JSON, reaches callers as a
            // UserFriendlyException carrying the original message.
            throw new UserFriendlyException(ex.Message, "Error printing");
        }
    }

    public async Task TestPrint(PosHardwareDto printer)
    {
        SetPrinter(printer);
        // If SetPrinter leaves no Printer or Emitter, the test print is skipped silently.
        if (Printer is not null && Emitter is not null)
        {
            var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printer.Settings);
            PosReport? reportModel = default;
            var models = await GetReportModels();
            var data = models.Where(f=> f.ReportType== ReportType.RegisterFinish);
            // For example, A4 settings keep only A4 RegisterFinish layouts, while missing or other
            // settings keep roll-paper ones.
            if(printerSettings?.PrintType == PaperType.A4)
            {
                data = data.Where(f => f.PaperType == PaperType.A4);
            }
            else
            {
                data = data.Where(f => f.PaperType == PaperType.ROLLPAPER);
            }
            reportModel = data.FirstOrDefault();
            if(reportModel is null)
            {
                // This fallback ignores report type and paper, so any stored layout is used rather
                // than none.
                reportModel = (await GetReportModels()).FirstOrDefault();
            }

            if (reportModel != null)
            {
                var deResult = GetModel(reportModel);
                var invoiceDto = GetDefaultData();
                if (deResult != null && invoiceDto != null)
                {
                    //ESC/POS
                    if (printer.PrinterDriverId == Device.Common.PrinterDriver.ESCPOS)
                        await PrintESCTestReport(deResult);
                    else
                    {
                        var report = GetTestReport(deResult);
                        if (report != null)
                        {
                            // A print failure shows a localized message box instead of throwing,
                            // and the call does not wait for printing to finish.
                            await PrintXtraReport(report, "", default, () => Task.CompletedTask, async () =>
                            {
                                await DialogService.ShowMessageBox(
                                Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage(),
                                "OK",
                                null,
                                null);
                            }, false, "", false);
                        }
                    }

                }
            }
        }
    }
}
