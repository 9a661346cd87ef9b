/*
 * Carries a success flag, an error message that starts empty, and a list of invoice print copy
 * updates.
 */
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Common.Models
{
    public class SetPrintCopyInvoiceResultModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public List<InvoiceUpdatePrintCopyDto> Invoices { get; set; } = [];
    }
}
