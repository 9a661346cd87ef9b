/*
 * Prints an invoice to a POS printer, or renders it to PDF bytes, by resolving a printer, then a
 * report id, then a report layout, in that order. Both methods read the chosen printer's JSON
 * settings, pick a default report by paper type, and fall back to looking up an invoice report.
 * They load that report's JSON, or a generated default layout, into a PosReportModel. The PDF
 * method always renders through an XtraReport, while printing picks XtraReport or the ESC path by
 * printer driver.
 */
using System.Drawing.Printing;
using System.Linq.Expressions;
using System.Text.Json;
using DevExpress.XtraReports.UI;
using miteRen.Common;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Reporting;

namespace miteRen.Presentation.Client.Services;

public partial class PosPrintService : IPosPrintService
{
    /// <summary>
    /// The callbacks are passed on to the chosen print path; this method itself only resolves
    /// inputs and wraps errors.
    /// </summary>
    public async Task PrintInvoice(string printerId, string reportId, InvoiceDto data, bool saveSettings, Func<Task>? onPrintFinished, Func<Task>? onPrintingFailed = null, string printReason = "", bool waitForPrint = false)
    {
        // Null data returns without calling either callback.
        if (data is null) return;

        try
        {
            var printers = await GetPrinters();

            if (string.IsNullOrEmpty(printerId))
            {
                // First() throws when no printers exist, and the catch below turns that into a
                // UserFriendlyException.
                printerId = printers.First().Id;
            }

            var printerDto = printers.Where(w => w.Id == printerId)
                                     .First();

            var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printerDto.Settings);

            if (string.IsNullOrEmpty(reportId))
            {
                // When the settings JSON yields null, the comparison is false and the A4 default
                // is used.
                if (printerSettings?.PrintType == PaperType.ROLLPAPER)
                {
                    reportId = ParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty;
                }
                else
                {
                    reportId = ParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty;
                }
            }

            if (string.IsNullOrEmpty(reportId))
            {
                // Null settings count as roll paper here; if the printer's paper type has no
                // reports, the roll-paper list is tried instead.
                var reports = await GetReportList(printerSettings?.PrintType ?? PaperType.ROLLPAPER);

                if (reports.Count is 0)
                {
                    reports = await GetReportList(PaperType.ROLLPAPER);
                }

                // Only an Invoice-type report is taken; if none exists, the empty id is still
                // looked up below.
                reportId = reports.FirstOrDefault(f => f.ReportType is ReportType.Invoice)?.Id ?? string.Empty;
            }

            var result = await GetReportModels(f => f.Id == reportId);
            var report = result.FirstOrDefault();

            if (report is not null)
            {
                // A report with empty Json gets a generated layout sized to the printer's line
                // width, 42 characters when settings are missing.
                var jsonData = string.IsNullOrEmpty(report.Json) ? GetDefaultInvoiceReport(printerSettings?.LineCharCount ?? 42) : report.Json;
                var model    = JsonSerializer.Deserialize<PosReportModel>(jsonData);

                if (model is not null && printerDto is not null)
                {
                    // Defaults are saved only once a printer and a parsable model were found.
                    if (saveSettings)
                    {
                        await ParamService.SaveParameter("DefaultPrinter", printerId);
                        await ParamService.SaveParameter("DefaultReport",  reportId ?? string.Empty);
                    }

                    // Line data is expanded here, before either rendering path reads the model.
                    model.DeserializeLines();

                    if (printerDto.PrinterDriverId == Device.Common.PrinterDriver.WINDOWS)
                    {
                        // The printer is set before the report is built and printed.
                        SetPrinter(printerDto);

                        var xtraReport = await GetReport(model, data);

                        if (xtraReport is not null)
                        {
                            await PrintXtraReport(xtraReport, data.Id, DocumentType.Invoice, onPrintFinished, onPrintingFailed, true, printReason, waitForPrint);
                        }
                    }
                    else
                    {
                        SetPrinter(printerDto);
                        await PrintESCReport(model, data, onPrintFinished, onPrintingFailed, true, printReason, waitForPrint);
                    }
                }
            }
            else
            {
                // This message is rewrapped by the catch below as a UserFriendlyException.
                throw new Exception(Loc.GetPosHardwareNoReportFound());
            }
        }
        catch (Exception e)
        {
            // InvalidPrinterException propagates with its own type; any other error becomes a
            // UserFriendlyException carrying the original message.
            if (e is InvalidPrinterException)
            {
                throw;
            }

            throw new UserFriendlyException(e.Message, "Error printing");
        }
    }

    /// <summary>
    /// Unlike PrintInvoice, an unknown or missing printer is tolerated here. Its settings stay
    /// null, the printer driver is never consulted, and an empty array is returned when no model or
    /// report is produced.
    /// </summary>
    public async Task<byte[]> PrintInvoiceAsPdf(string printerId, string reportId, InvoiceDto data, bool saveSettings, string printReason = "")
    {
        if (data is null) return [];

        try
        {
            var printers = await GetPrinters();

            if (string.IsNullOrEmpty(printerId))
            {
                try
                {
                    printerId = printers.FirstOrDefault()?.Id ?? string.Empty;
                }
                catch
                {
                }
            }

            // Stays null when no printer matches, which leaves settings null and sends report
            // selection to the A4 default.
            miteRen.Core.Application.Client.Features.PosHardware.DTOs.PosHardwareDto? printerDto = null;
            try
            {
                printerDto = printers.FirstOrDefault(w => w.Id == printerId);
            }
            catch
            {
            }

            PosHardwarePrinterSettings? printerSettings = null;
            if (printerDto is not null && !string.IsNullOrEmpty(printerDto.Settings))
            {
                printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printerDto.Settings);
            }

            if (string.IsNullOrEmpty(reportId))
            {
                if (printerSettings?.PrintType == PaperType.ROLLPAPER)
                {
                    reportId = ParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty;
                }
                else
                {
                    reportId = ParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty;
                }
            }

            PosReport? report = null;

            if (string.IsNullOrEmpty(reportId))
            {
                // With no id, the first Invoice-type report is taken whatever its paper type.
                report = (await GetReportModels(w => w.ReportType == ReportType.Invoice)).FirstOrDefault();
            }
            else
            {
                report = (await GetReportModels(w => w.Id == reportId)).FirstOrDefault();
            }

            // When no report was found, report?.Json is null and the generated default layout is
            // used.
            var jsonData = string.IsNullOrEmpty(report?.Json) ? GetDefaultInvoiceReport(printerSettings?.LineCharCount ?? 42) : report.Json;
            var model    = JsonSerializer.Deserialize<PosReportModel>(jsonData);

            if (model is not null)
            {
                if (saveSettings)
                {
                    // Only the report is saved here, possibly as an empty string when the id was
                    // resolved through the fallback lookup.
                    await ParamService.SaveParameter("DefaultReport", reportId ?? string.Empty);
                }

                model.DeserializeLines();

                var xtraReport = await GetReport(model, data);

                if (xtraReport is not null)
                {
                    var b = await PrintXtraReportAsPDF(xtraReport, data.Id, DocumentType.Invoice, true, printReason);
                    return b ?? [];
                }
            }

            return [];
        }
        catch (Exception ex)
        {
            // The error message appears both as the message and inside the title.
            throw new UserFriendlyException(ex.Message, $"Error printing: {ex.Message}");
        }
    }
}
