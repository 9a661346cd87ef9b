using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Presentation.Client.Services;

// Added for the build: the callers and IPosPrintService name these members with the document
// first and the callbacks next; the first commit holds them with the printer and report first
// (PosPrintService.DeliveryNote.cs, .Invoice.cs, .IssueNoteAndSlip.cs, .SlipAndTestPrint.cs; PosPrintService.Calculations.cs
// holds the caller-shaped ones in an older report API, left out of the build). These forward to those.
public partial class PosPrintService
{
    public Task PrintDeliveryNote(DeliveryNoteDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "", string reportId = "", bool saveSettings = false, string printReason = "") =>
        PrintDeliveryNoteAsync(printerId, reportId, data, saveSettings, onPrintFinished, onPrintingFailed, printReason);

    public Task PrintPosSlip(InvoiceDto data, Func<Task> onPrintingFailed, bool issuer = false, string printerId = "", string reportId = "", bool waitForPrint = false) =>
        PrintPosSlip(printerId, reportId, data, onPrintingFailed, issuer, waitForPrint);

    public Task PrintPosSlip(string SerializedSlip, Func<Task> onPrintingFailed, string printerId = "", string reportId = "", bool waitForPrint = false) =>
        PrintA4Report(printerId, reportId, SerializedSlip, onPrintingFailed, waitForPrint);

    public Task PrintInvoice(InvoiceDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "", string reportId = "", bool saveSettings = false, string printReason = "", bool waitForPrint = false) =>
        PrintInvoice(printerId, reportId, data, saveSettings, onPrintFinished, onPrintingFailed, printReason, waitForPrint);

    public Task PrintIssueNote(InvoiceDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "", string printReason = "", bool waitForPrint = false, bool addCopyWatermark = false) =>
        PrintIssueNote(printerId, data, addCopyWatermark, onPrintFinished, onPrintingFailed, printReason, waitForPrint);

    public Task<byte[]> PrintInvoiceToPdf(InvoiceDto data, string printerId = "", string reportId = "", bool saveSettings = false, string printReason = "") =>
        PrintInvoiceAsPdf(printerId, reportId, data, saveSettings, printReason);

    public Task<byte[]> PrintDeliveryNoteToPdf(DeliveryNoteDto data, string printerId = "", string reportId = "", bool saveSettings = false, string printReason = "") =>
        PrintInvoiceAsPdfAsync(printerId, reportId, data, saveSettings, printReason);
}
