/*
 * Carries what changes when an invoice is voided or its payments change: the void status, which
 * starts as NotVoided, the referenced invoice's storage, premise, device, year, number, book
 * number and issue time, the resulting document and synchronization status, and a list of payment
 * changes that starts empty.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.Document.Invoice
{
    public class InvoiceUpdateVoidDto
    {
        public string Id { get; set; } = string.Empty;
        public int? Year { get; set; }
        public int? InvoiceNumber { get; set; }
        public string InternalInvoiceNumber { get; set; } = string.Empty;
        public InvoiceVoidStatus VoidStatus { get; set; } = InvoiceVoidStatus.NotVoided;
        public RefInvoiceStorage? RefInvoiceStorage { get; set; }
        public string? RefInvoiceBusinessPremiseId { get; set; }
        public string? RefInvoiceElectroniceDeviceId { get; set; }
        public int? RefInvoiceYear { get; set; }
        public string RefInvoiceNumber { get; set; } = string.Empty;
        public string? RefInvoiceBookNumber { get; set; }
        public DateTime? RefInvoiceIssueDateTime { get; set; }
        public DocumentStatus? InvoiceStatus { get; set; }
        public SynchronizationStatus? SynchronizationStatus { get; set; }
        public List<InvoiceChangesDto> PaymentsChanges { get; set; } = [];
    }
}
