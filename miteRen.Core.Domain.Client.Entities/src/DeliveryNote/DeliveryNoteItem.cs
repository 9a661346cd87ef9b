/*
 * Holds one line of a delivery note: item identity, quantity, VAT figures, prices and values with
 * and without VAT, three percentage and three amount discounts, accounting dimensions, advance
 * references and serial or batch tracking. Lines can nest, with CompoundId, CompoundItem and
 * ComponentItems linking a compound line to its component lines of the same type. Like the header,
 * it only stores values; no totals, discounts or VAT are computed here.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities.DeliveryNote
{
    public class DeliveryNoteItem : IEntityWithId<string>
    {
        /// <summary>
        /// Id has no initializer, so it is null until the caller assigns one.
        /// </summary>
        public string Id { get; set; }
        
        /// <summary>
        /// ConsecutiveNr reads 0 when unset, and nothing here keeps it unique or in order across a
        /// note's items.
        /// </summary>
        public int ConsecutiveNr { get; set; }
        
        public string Name { get; set; }
        
        public string? Name2 { get; set; }
        
        public string MeasurementUnit { get; set; }
        
        public string? ItemCode { get; set; }
        
        public string? WarehouseId { get; set; }
        
        public decimal? Quantity { get; set; }
        
        public string? VATRateId { get; set; }
        
        public decimal? VATBase { get; set; }
        
        public decimal? VATAmount { get; set; }
        
        public decimal? VATRate { get; set; }
        
        /// <summary>
        /// The original VAT fields sit beside the current ones as separate values; this class does
        /// not derive either set from the other.
        /// </summary>
        public string? OriginalVATRateId { get; set; }
        
        public decimal? OriginalVATRate { get; set; }
        
        public decimal? OriginalVATAmount { get; set; }
        
        /// <summary>
        /// This TransactionType is independent of the header's; nothing here copies one to the
        /// other.
        /// </summary>
        public TransactionType TransactionType { get; set; }
        
        public decimal? ItemPrice { get; set; }
        
        public decimal? ItemPriceWithoutVAT { get; set; }
        
        public decimal? PricelistItemPrice { get; set; }
        
        public decimal? PricelistItemDiscount { get; set; }
        
        public string? ForcedPriceList { get; set; }
        
        /// <summary>
        /// ItemPriceSource and ItemDiscountSource are plain ints, unlike the header's
        /// DeliveryNoteSuggestionSource enums, and read 0 when unset.
        /// </summary>
        public int ItemPriceSource { get; set; }
        
        public int ItemDiscountSource { get; set; }
        
        public string? ItemPriceCalculationDescription { get; set; }
        
        public string? ItemDiscountCalculationDescription { get; set; }
        
        public decimal? BasePrice { get; set; }
        
        public decimal? BaseValue { get; set; }
        
        public decimal? Price { get; set; }
        
        public decimal? Value { get; set; }
        
        public decimal? BasePriceWithoutVAT { get; set; }
        
        public decimal? BaseValueWithoutVAT { get; set; }
        
        public decimal? PriceWithoutVAT { get; set; }
        
        public decimal? ValueWithoutVAT { get; set; }
        
        public decimal? DiscountPercent { get; set; }
        
        public decimal? DiscountPercent2 { get; set; }
        
        public decimal? DiscountPercent3 { get; set; }
        
        public decimal? DiscountInAmount { get; set; }
        
        public decimal? DiscountInAmount2 { get; set; }
        
        public decimal? DiscountInAmount3 { get; set; }
        
        public string? Description { get; set; }
        
        public string? AccountingBookGroup { get; set; }
        
        public string? CostCenter { get; set; }
        
        public string? CostUnit { get; set; }
        
        public string? Clerk { get; set; }
        
        public string? WorkOrder { get; set; }
        
        public string? Analytic { get; set; }
        
        /// <summary>
        /// These three match DeliveryNoteAdvance's Id, AdvanceNumber and AdvanceYear in name and
        /// type, except that AdvanceYear is nullable here, and they are plain values with no
        /// navigation to the advance.
        /// </summary>
        public string? AdvanceId { get; set; }
        
        public string? AdvanceNumber { get; set; }
        
        public int? AdvanceYear { get; set; }
        
        public string? Type { get; set; }
        
        public int VoucherType { get; set; }
        
        public string? SerialNumber { get; set; }
        
        /// <summary>
        /// Each tracking value is stored with its own mode enum, which reads as the enum's zero
        /// value when unset.
        /// </summary>
        public SerialNumberMode SerialNumberMode { get; set; }
        
        public string? BatchNumber { get; set; }
        
        public BatchNumberMode BatchNumberMode { get; set; }
        
        /// <summary>
        /// A component line points to its compound through CompoundId and CompoundItem, and the
        /// compound lists its components in ComponentItems; these are separate properties, so none
        /// is filled in from another.
        /// </summary>
        public string? CompoundId { get; set; }

        /// <summary>
        /// Gets or sets item which acts as a compound.
        /// </summary>
        public DeliveryNoteItem? CompoundItem { get; set; }

        /// <summary>
        /// Gets or sets component items included in compound.
        /// </summary>
        public List<DeliveryNoteItem>? ComponentItems { get; set; }

        /// <summary>
        /// DeliveryNoteId and the DeliveryNote reference are stored separately and are not
        /// synchronized here.
        /// </summary>
        public string DeliveryNoteId { get; set; }

        /// <summary>
        /// Gets or sets delivery note to which delivery note item belongs to.
        /// </summary>
        public DeliveryNote DeliveryNote { get; set; }
        
        /// <summary>
        /// ReturnFee is nullable, so a line with no fee can read null rather than zero.
        /// </summary>
        public decimal? ReturnFee { get; set; }
    }
}
