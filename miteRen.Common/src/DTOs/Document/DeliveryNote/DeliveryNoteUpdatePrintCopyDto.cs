/*
 * Carries one delivery note's id, year, numbers, document and synchronization status with its
 * print copies for updating them; the nullable values may be left unset.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.Document.DeliveryNote
{
    public class DeliveryNoteUpdatePrintCopyDto
    {
        public string Id { get; set; } = string.Empty;
        public int? Year { get; set; }
        public int? DeliveryNoteNumber { get; set; }
        public string InternalDeliveryNoteNumber { get; set; } = string.Empty;
        public DocumentStatus? DeliveryNoteStatus { get; set; }
        public SynchronizationStatus? SynchronizationStatus { get; set; }
        public List<DocumentPrintCopyDto> PrintCopies { get; set; } = [];
    }
}
