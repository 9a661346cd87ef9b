/*
 * Declares the printing surface of the POS client. It builds DevExpress XtraReport objects for
 * invoices, slips and issue notes, and sends them or ESC/POS output to a printer. It exports
 * invoices, delivery notes and inventory to PDF and manages report models and default print
 * settings. Printing methods accept callbacks for finished and failed outcomes alongside the
 * returned task. Copy tracking is steered by addCopy and printReason parameters.
 */
using DevExpress.XtraReports.UI;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Register;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosPrintService
    {
        /// <summary>
        /// Synchronous and returns a flag, unlike TestPrint, which takes the same printer type but
        /// returns only a task.
        /// </summary>
        bool SetPrinter(PosHardwareDto printer);
        Task TestPrint(PosHardwareDto printer);

        Task<XtraReport> GetReport(PosReportModel model, InvoiceDto data, bool preview = false);
       
        /// <summary>
        /// Three overloads build a slip from an invoice with a report model, from a terminal log
        /// entry, or from an already serialized slip; each result is nullable, so callers must
        /// check for null before printing.
        /// </summary>
        Task<XtraReport?> GetPosSlip(PosReportModel model, InvoiceDto data, bool issuer = false);
        Task<XtraReport?> GetPosSlip(PosTerminalLogDto data, bool issuer = false);
        Task<XtraReport?> GetPosSlip(PosReportModel model, string serializedSlip);
        /// <summary>
        /// Nullable like GetPosSlip; addCopyWatermark defaults to false.
        /// </summary>
        Task<XtraReport?> GetIssueNote(PosReportModel model, InvoiceDto data, bool addCopyWatermark = false);

        /// <summary>
        /// Takes the report model as a string, unlike GetReport, and returns the PDF as a byte
        /// array.
        /// </summary>
        Task<byte[]> GetReportAsPDF(string model, InvoiceDto data, bool preview = false);

        /// <summary>
        /// Two ways to obtain a PosReportModel: synchronously from a PosReport entity, or
        /// asynchronously from a string.
        /// </summary>
        PosReportModel GetModel(miteRen.Core.Domain.Client.Entities.PosReport report);
        Task<PosReportModel> GetModel(string report);

        /// <summary>
        /// Both callbacks must be supplied, while addCopy defaults to true and waitForPrint to
        /// false; the printerId overload takes neither callbacks nor copy options.
        /// </summary>
        Task PrintXtraReport(XtraReport report, string documentId, DocumentType documentType, Func<Task> OnPrintFinished, Func<Task> OnPrintFailed, bool addCopy = true, string printReason = "", bool waitForPrint = false);
        Task PrintXtraReport(XtraReport report, string printerId);
        /// <param name="printReason">Description which explains why we printed invoice instead of just one copy.</param>
        Task PrintESCReport(PosReportModel model, InvoiceDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, bool addCopy = true, string printReason = "", bool waitForPrint = false, bool issueNote = false);
        /// <summary>Prints the register closing report on the ESC/POS printer; one of the callbacks runs after.</summary>
        Task PrintESCReport(PosReportModel model, RegisterReportDataListDto data, Func<Task> onSucceeded, Func<Task> onCanceled);

        /// <summary>
        /// Only a failure callback is taken here; issuer and waitForPrint default to false.
        /// </summary>
        Task PrintESCPosSlip(PosReportModel model, InvoiceDto data, Func<Task> onPrintingFailed, bool issuer = false, bool waitForPrint = false);
       
        /// <summary>
        /// printerId and reportId default to empty strings; the second overload prints an already
        /// serialized slip instead of an invoice.
        /// </summary>
        Task PrintPosSlip(InvoiceDto data, Func<Task> onPrintingFailed, bool issuer = false, string printerId = "", string reportId = "", bool waitForPrint = false);
        Task PrintPosSlip(string SerializedSlip, Func<Task> onPrintingFailed, string printerId = "", string reportId = "", bool waitForPrint = false);
        Task OpenCashDrawer(string printerId = "");

        /// <summary>
        /// The predicate is an expression tree that defaults to null, and the returned list is
        /// itself nullable.
        /// </summary>
        Task<List<miteRen.Core.Domain.Client.Entities.PosReport>?> GetReportModels(System.Linq.Expressions.Expression<Func<miteRen.Core.Domain.Client.Entities.PosReport, bool>>? predicate = null);
        Task<List<PosHardwareDto>?> GetPrinters();

        void LogCopyPrinted(InvoiceDto data);

        Task PrintInvoice(InvoiceDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "", string reportId = "", bool saveSettings = false, string printReason = "", bool waitForPrint = false);

        Task PrintIssueNote(InvoiceDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "", string printReason = "", bool waitForPrint = false, bool addCopyWatermark = false);

        /// <summary>
        /// Returns a ValueTask, so the result should be awaited once and not stored for repeated
        /// awaiting.
        /// </summary>
        ValueTask<bool> AddInvoicePrintCopy(string documentId, string printReason = "");

        /// <summary>
        /// This overload mirrors PrintInvoice without callbacks or waitForPrint; the next one
        /// chooses its output only through a single A4 flag.
        /// </summary>
        Task<byte[]> PrintInvoiceToPdf(InvoiceDto data, string printerId="", string reportId = "", bool saveSettings = false,string printReason = "");

        Task<byte[]> PrintInvoiceToPdf(InvoiceDto data, bool A4);

        Task<byte[]> PrintDeliveryNoteToPdf(DeliveryNoteDto data, bool A4);

        Task PrintDeliveryNote(DeliveryNoteDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "", string reportId = "", bool saveSettings = false, string printReason = "");

        /// <summary>
        /// Unlike the other ToPdf methods, this returns an InventoryReport object rather than a
        /// byte array.
        /// </summary>
        Task<InventoryReport> PrintInventoryReportToPdf(List<InventoryWeightDto> inventories);

        /// <summary>
        /// Synchronous and takes no input.
        /// </summary>
        InvoiceDto GetDefaultData();

        /// <summary>
        /// GetDefaultSettings and SetDefaultSettings form a read/write pair over PrintSettingsDto;
        /// selectedPrinter defaults to an empty string.
        /// </summary>
        Task<PrintSettingsDto> GetDefaultSettings(string selectedPrinter = "");

        Task SetDefaultSettings(PrintSettingsDto PrintSettings);

        /// <summary>
        /// GiftCard is nullable; the callbacks follow the same finished and failed pattern as
        /// PrintInvoice.
        /// </summary>
        Task PrintGiftCardRecepit(GiftCardSaleDto? GiftCard, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "");

        /// <summary>
        /// Returns list of reports excluding the ones that are missing in json file
        /// </summary>
        /// <returns></returns>
        Task<List<PosReportDto>> GetReportList(PaperType paperType);
    }
}
