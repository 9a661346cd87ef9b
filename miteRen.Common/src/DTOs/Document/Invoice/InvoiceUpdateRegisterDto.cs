/*
 * Links an invoice, given by InvoiceId, year and numbers, to a register entry with its id, code,
 * number, year, value and sync time; the record holds its own Id next to InvoiceId.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.Document.Invoice
{
    public class InvoiceUpdateRegisterDto
    {
        public string Id { get; set; } = string.Empty;
        public string InvoiceId { get; set; } = string.Empty;
        public int? Year { get; set; }
        public int? InvoiceNumber { get; set; }
        public string InternalInvoiceNumber { get; set; } = string.Empty;
        public string RegisterId { get; set; } = string.Empty;
        public string RegisterCode { get; set; } = string.Empty;
        public string RegisterNumber { get; set; } = string.Empty;
        public DateTime? RegisterSynced { get; set; }
        public int? RegisterYear { get; set; }
        public decimal? RegisterValue { get; set; }
    }
}
