/*
 * Carries an invoice's id, year, numbers, void, document and synchronization status with its items
 * and print copies for updating print copies; VoidStatus starts as NotVoided and both lists start
 * empty.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.Document.Invoice
{
    public class InvoiceUpdatePrintCopyDto
    {
        public string Id { get; set; } = string.Empty;
        public int? Year { get; set; }
        public int? InvoiceNumber { get; set; }
        public string InternalInvoiceNumber { get; set; } = string.Empty;
        public InvoiceVoidStatus VoidStatus { get; set; } = InvoiceVoidStatus.NotVoided;
        public DocumentStatus? InvoiceStatus { get; set; }
        public SynchronizationStatus? SynchronizationStatus { get; set; }
        public List<InvoiceItemDto> Items { get; set; } = [];
        public List<DocumentPrintCopyDto> PrintCopies { get; set; } = [];
    }
}
