/*
 * Extends a document item with delivery-note booking codes kept as plain strings, a link to an
 * advance by number, id and year, the VAT rate id, rate and amount as originally set, and a
 * recursive SubItems list of the same type.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.Document.DeliveryNote
{
    public class DeliveryNoteItemDto : DocumentItemDto
    {
        public decimal? QuantityConversion { get; set; }

        public string Series { get; set; } = string.Empty;

        public string Settlement { get; set; } = string.Empty;

        public string AccountingBookGroup { get; set; } = string.Empty;

        public string CostCenter { get; set; } = string.Empty;

        public string CostUnit { get; set; } = string.Empty;

        public string Clerk { get; set; } = string.Empty;

        public string WorkOrder { get; set; } = string.Empty;

        public string Analytic { get; set; } = string.Empty;

        public string AdvanceNumber { get; set; } = string.Empty;

        public string? AdvanceId { get; set; }

        public int? AdvanceYear { get; set; }

        public string OriginalVATRateId { get; set; } = string.Empty;

        public decimal? OriginalVATRate { get; set; }

        public decimal? OriginalVATAmount { get; set; }

        public TransactionType TransactionType { get; set; }

        public string? DeliveryNoteId { get; set; }

        /// <summary>
        /// Each sub-item is itself a DeliveryNoteItemDto, so nesting can go to any depth; the list
        /// starts empty rather than null.
        /// </summary>
        public List<DeliveryNoteItemDto> SubItems { get; set; } = [];
    }
}
