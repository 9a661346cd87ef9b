/*
 * Prints a delivery note on a POS printer, or renders it as PDF bytes. Both methods find a printer
 * through GetPrinters and, when no report id is given, fall back to a default report chosen from
 * the printer's paper type. They then load the stored report model JSON, expand its lines and
 * build the document with GetReport. The print path branches on the printer driver: Windows
 * printers get an XtraReport, all others go through PrintESCReport. Any exception is rethrown as a
 * UserFriendlyException that carries the original message.
 */
using System.Text.Json;
using DevExpress.XtraReports.UI;
using miteRen.Common;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Reporting;

namespace miteRen.Presentation.Client.Services
{
    public partial class PosPrintService : IPosPrintService
    {
        /// <summary>
        /// Print document
        /// </summary>
        /// <param name="printerId">Printer Id</param>
        public async Task PrintDeliveryNoteAsync(
            string printerId,
            string reportId,
            DeliveryNoteDto data,
            bool saveSettings,
            Func<Task> onPrintFinished,
            Func<Task> onPrintingFailed,
            string printReason)
        {
            // A null note returns at once, and neither callback is invoked.
            if (data is null) return;

            try
            {
                var printerResult = await GetPrinters();

                if (string.IsNullOrEmpty(printerId))
                {
                    // First throws when no printers exist, and the catch below turns that into a
                    // UserFriendlyException.
                    printerId = printerResult.First().Id;
                }

                // First also throws when no printer has this id, so an unknown id fails the same
                // way.
                var selectedPrinter = printerResult
                    .First(w => w.Id == printerId);

                var selectedSettings = JsonSerializer
                    .Deserialize<PosHardwarePrinterSettings>(selectedPrinter.Settings);

                // A roll-paper printer gets DefaultInvoiceReport. A4 is chosen both when the
                // settings say otherwise and when the settings JSON deserializes to null.
                if (string.IsNullOrEmpty(reportId))
                {
                    if (selectedSettings != null &&
                        selectedSettings.PrintType == PaperType.ROLLPAPER)
                    {
                        reportId = ParametersLoader.DefaultReports.DefaultInvoiceReport;
                    }
                    else
                    {
                        reportId = ParametersLoader.DefaultReports.DefaultA4InvoiceReport;
                    }
                }

                var res = await GetReportModels(w => w.Id == reportId);
                // Only the first matching model is used. If none is found, the method ends quietly
                // without calling either callback.
                var reportModel = res.FirstOrDefault();

                if (reportModel is not null)
                {
                    var jsonString = reportModel.Json;
                    var model = JsonSerializer.Deserialize<PosReportModel>(jsonString);

                    if (model is not null && selectedPrinter is not null)
                    {
                        // Defaults are saved before printing, so they persist even if the print
                        // itself fails later.
                        if (saveSettings)
                        {
                            await ParamService.SaveParameter("DefaultPrinter", printerId);
                            await ParamService.SaveParameter("DefaultReport", reportId ?? string.Empty);
                        }

                        // The model's lines are expanded before either print path uses the model.
                        model.DeserializeLines();

                        if (selectedPrinter.PrinterDriverId == Device.Common.PrinterDriver.WINDOWS)
                        {
                            SetPrinter(selectedPrinter);

                            var report = await GetReport(model, data);
                            // A null report means nothing is printed and no callback fires.
                            if (report != null)
                            {
                                //Print direct synchronously
                                await PrintXtraReport(report, data.Id, DocumentType.DeliveryNote, onPrintFinished,
                                    onPrintingFailed, addCopy: true, printReason: printReason);
                            }
                        }
                        else
                        {
                            SetPrinter(selectedPrinter);

                            await PrintESCReport(model, data, onPrintFinished, onPrintingFailed, true, printReason);
                        }
                    }

                    model = null;
                }

                selectedPrinter = null;
            }
            catch (Exception e)
            {
                // Only the message of the inner exception carries over, under the "Error printing"
                // title.
                throw new UserFriendlyException(e.Message, "Error printing");
            }
        }

        /// <summary>
        /// Print document
        /// </summary>
        /// <param name="printerId">Printer Id</param>
        public async Task<byte[]> PrintInvoiceAsPdfAsync(
            string printerId,
            string reportId,
            DeliveryNoteDto data,
            bool saveSettings,
            string printReason)
        {
            // A null note yields an empty byte array rather than an exception.
            if (data is null) return [];

            try
            {
                var printerResult = await GetPrinters();

                if (string.IsNullOrEmpty(printerId))
                {
                    // FirstOrDefault is used here instead of First, so a missing printer leaves an
                    // empty id rather than throwing.
                    printerId = printerResult.FirstOrDefault()?.Id ?? string.Empty;
                }

                var selectedPrinter = printerResult
                    .FirstOrDefault(w => w.Id == printerId);

                PosHardwarePrinterSettings selectedSettings = null;
                // Unlike the print path, a missing printer is allowed here. The settings then stay
                // null, because the PDF is built without a device.
                if (selectedPrinter is not null)
                {
                    // Deserialize the JSON string to get printer settings, if available
                    selectedSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(selectedPrinter.Settings);
                }

                // Both paper types resolve to DefaultDeliveryNoteReport, and an empty string is
                // used when that default is null.
                if (string.IsNullOrEmpty(reportId))
                {
                    if (selectedSettings != null && selectedSettings.PrintType == PaperType.ROLLPAPER)
                    {
                        reportId = ParametersLoader.DefaultReports.DefaultDeliveryNoteReport ?? string.Empty;
                    }
                    else
                    {
                        reportId = ParametersLoader.DefaultReports.DefaultDeliveryNoteReport ?? string.Empty;
                    }
                }

                var report = await GetReportModels(w => w.Id == reportId);
                var reportModel = report.FirstOrDefault();

                if (reportModel is not null)
                {
                    var jsonString = reportModel.Json;
                    var model = JsonSerializer.Deserialize<PosReportModel>(jsonString);

                    if (model is not null)
                    {
                        // Only the report is saved as the default; the printer choice is not
                        // stored on this path.
                        if (saveSettings)
                        {
                            await ParamService.SaveParameter("DefaultReport", reportId ?? string.Empty);
                        }

                        model.DeserializeLines();

                        // The PDF path always goes through GetReport and PrintXtraReportAsPDF,
                        // whatever the printer's driver is.
                        var printReport = await GetReport(model, data);
                        if (printReport is not null)
                        {
                            //Print direct synchronously
                            return await PrintXtraReportAsPDF(printReport, data.Id, DocumentType.DeliveryNote, true, printReason);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new UserFriendlyException(e.Message, "Error printing");
            }

            // An empty array signals that no report model, model JSON or built report was
            // available.
            return [];
        }
    }
}
