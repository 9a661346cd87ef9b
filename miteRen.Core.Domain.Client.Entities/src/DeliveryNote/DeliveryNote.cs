/*
 * Holds one delivery note's header data as a plain property bag: numbering, dates, recipient and
 * customer details, accounting dimensions with the source of each suggested value, header
 * discounts and statuses. It has no logic, so every rule about these values lives in the code that
 * fills and reads it. Items, print copies and advances hang off it through three lists that start
 * null until assigned. Each child carries both a DeliveryNoteId string and a DeliveryNote
 * reference back to the header, and nothing here keeps those in step with the lists.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities.DeliveryNote
{
    public class DeliveryNote : IEntityWithId<string>
    {
        /// <summary>
        /// Id has no initializer, unlike DeliveryNoteAdvance and DeliveryNotePrintCopy, which
        /// generate one with GuidHelper.GetUUID, so a new header has a null Id until the caller
        /// sets it.
        /// </summary>
        public string Id { get; set; }
        
        public string BusinessPremiseId { get; set; }
        
        public string ElectronicDeviceId { get; set; }
        
        /// <summary>
        /// DeliveryNoteNumber is nullable, so an unnumbered note reads null rather than 0; Year is
        /// a plain int and reads 0 when unset.
        /// </summary>
        public int? DeliveryNoteNumber { get; set; }
        
        public string DeliveryNoteBackendNumber { get; set; }
        
        public int Year { get; set; }
        
        public TransactionType TransactionType { get; set; }
        
        public string DeliveryNoteText { get; set; }
        
        /// <summary>
        /// DeliveryNoteDate is not nullable and reads DateTime.MinValue when never set, while
        /// IssueDateTime stays null until assigned.
        /// </summary>
        public DateTime DeliveryNoteDate { get; set; }
        
        public int PaymentInDays { get; set; }
        
        public DateTime? IssueDateTime { get; set; }
        
        public string ShopId { get; set; }
        
        public string RecipientName { get; set; }
        
        public string RecipientName2 { get; set; }
        
        public string RecipientAddress { get; set; }
        
        public string RecipientPost { get; set; }
        
        public int CustomerTempId { get; set; }
        
        public string CustomerId { get; set; }
        
        public string CustomerName { get; set; }
        
        public string CustomerAddress { get; set; }
        
        public string CustomerStreetNumber { get; set; }
        
        public string CustomerPost { get; set; }
        
        public string CustomerCity { get; set; }
        
        public string CustomerCountry { get; set; }
        
        public string CustomerRegistrationNumber { get; set; }
        
        public string CustomerVAT { get; set; }
        
        /// <summary>
        /// An unset CustomerVATLiability holds the enum's zero value, not an empty marker.
        /// </summary>
        public VATLiability CustomerVATLiability { get; set; }
        
        public string? CustomerIdentificationNumber { get; set; }
        
        public string? CustomerIBANNumber { get; set; }
        
        public string? CustomerPhoneNumber { get; set; }
        
        public string? CustomerGSM { get; set; }
        
        public string? CustomerEMail { get; set; }
        
        public string? CustomerTypeId { get; set; }
        
        public bool SaveToCodeTable { get; set; }
        
        public decimal? CustomerDiscount { get; set; }
        
        public string? DraftName { get; set; }
        
        public string CashierId { get; set; }
        
        public string WarehouseId { get; set; }
        
        public string? AccountingBookGroup { get; set; }
        
        /// <summary>
        /// Several dimensions come in pairs with a DeliveryNoteSuggestionSource field (accounting
        /// book group, cost center, clerk, consignment warehouse, price segment, discount group,
        /// invoice book); the pair members are separate properties, so changing a value does not
        /// update its source.
        /// </summary>
        public DeliveryNoteSuggestionSource AccountingBookGroupSource { get; set; }
        
        public string? CostCenter { get; set; }
        
        public DeliveryNoteSuggestionSource CostCenterSource { get; set; }
        
        /// <summary>
        /// CostUnit, WorkOrder and Analytic have no paired source field.
        /// </summary>
        public string? CostUnit { get; set; }
        
        public string? Clerk { get; set; }
        
        public DeliveryNoteSuggestionSource ClerkSource { get; set; }
        
        public string? WorkOrder { get; set; }
        
        public string? Analytic { get; set; }
        
        /// <summary>
        /// The three header discount percents are stored independently of each other and of the
        /// three on each DeliveryNoteItem; nothing in this class applies or combines them.
        /// </summary>
        public decimal? DiscountPercent { get; set; }
        
        public decimal? DiscountPercent2 { get; set; }
        
        public decimal? DiscountPercent3 { get; set; }
        
        public bool CalculateFromVAT { get; set; }
        
        public string? PaymentMethodType { get; set; }
        
        public string? ConsignmentWarehouseId { get; set; }
        
        public DeliveryNoteSuggestionSource ConsignmentWarehouseSource { get; set; }
        
        public string? OrderBookId { get; set; }
        
        public DeliveryNoteSuggestionSource PriceSegmentSource { get; set; }
        
        public bool Consignation { get; set; }
        
        public string? PriceSegmentId { get; set; }
        
        public string? DiscountGroup { get; set; }
        
        public DeliveryNoteSuggestionSource DiscountGroupSource { get; set; }
        
        public string? InvoiceBookId { get; set; }
        
        public DeliveryNoteSuggestionSource InvoiceBookSource { get; set; }
        
        public string? Document { get; set; }
        
        /// <summary>
        /// Both statuses are nullable, so null is distinct from every enum member, including the
        /// zero one.
        /// </summary>
        public DocumentStatus? DocumentStatus { get; set; }
        
        public SynchronizationStatus? SynchronizationStatus { get; set; }
        

        /// <summary>
        /// All delivery note items attached to this delivery note.
        /// </summary>
        public List<DeliveryNoteItem> DeliveryNoteItems { get; set; }

        /// <summary>
        /// List of delivery note print copies.
        /// </summary>
        public List<DeliveryNotePrintCopy> DeliveryNotePrintCopies { get; set; }

        /// <summary>
        /// Gets or sets advances linked to this delivery note.
        /// </summary>
        public List<DeliveryNoteAdvance> DeliveryNoteAdvances { get; set; }
    }
}
