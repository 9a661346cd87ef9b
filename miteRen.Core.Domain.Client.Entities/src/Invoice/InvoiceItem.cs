/*
 * One line of an invoice. It carries the quantity and three price layers (base, pricelist and
 * final, each with and without VAT), several discount percentages, VAT base, amount and rate,
 * serial and batch data, advance and connected-document references, and nine sale-price slots.
 * Items can nest: a component names its compound line through CompoundId and CompoundItem, and the
 * compound lists its parts in ComponentItems. The line links to its invoice through InvoiceId and
 * Invoice.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class InvoiceItem : IEntityWithId<String>
    {
        public string Id { get; set; } = string.Empty;
        /// <summary>
        /// Has no initializer, so it starts as null, unlike the other string fields, which start
        /// empty.
        /// </summary>
        public string InvoiceId { get; set; }
        /// <summary>
        /// Position of the line within its invoice; it starts at 0, so numbering is up to the code
        /// that adds the line.
        /// </summary>
        public int ConsecutiveNr { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Name2 { get; set; } = string.Empty;
        public string MeasurementUnit { get; set; } = string.Empty;
        public string ItemCode { get; set; } = string.Empty;
        public string WarehouseId { get; set; } = string.Empty;
        public int ItemPriceSource { get; set; } = 0;
        public int ItemDiscountSource { get; set; } = 0;
        /// <summary>
        /// Most nullable money and quantity fields start at 0 rather than null, so adding them up
        /// on a new item gives zero without null checks.
        /// </summary>
        public decimal? Quantity { get; set; } = 0;
        public string VATRateId { get; set; } = string.Empty;
        public decimal? ItemPrice { get; set; } = 0;
        public decimal? PricelistItemPrice { get; set; } = 0;
        public decimal? PricelistItemDiscount { get; set; } = 0;
        public string ForcedPriceList { get; set; } = string.Empty;
        public string ItemPriceCalculationDescription { get; set; } = string.Empty;
        public string ItemDiscountCalculationDescription { get; set; } = string.Empty;
        public decimal? BasePrice { get; set; } = 0;
        public decimal? BaseValue { get; set; } = 0;
        public decimal? Price { get; set; } = 0;
        public decimal? Value { get; set; } = 0;
        public decimal? BasePriceWithoutVAT { get; set; } = 0;
        public decimal? BaseValueWithoutVAT { get; set; } = 0;
        public decimal? PriceWithoutVAT { get; set; } = 0;
        public decimal? ValueWithoutVAT { get; set; } = 0;
        public decimal? DiscountInAmount { get; set; } = 0;
        public decimal? DiscountPercent { get; set; } = 0;
        /// <summary>
        /// Four discount percentages sit side by side: DiscountPercent, DiscountPercent2 and
        /// DiscountPercentHead, the last named for the invoice header. This type does not combine
        /// them.
        /// </summary>
        public decimal? DiscountPercent2 { get; set; } = 0;
        public decimal? DiscountPercentHead { get; set; } = 0;
        public decimal? DefaultPrice { get; set; } = 0;
        public string Description { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public string BatchNumber { get; set; } = string.Empty;
        public SerialNumberMode SerialNumberMode { get; set; }
        public BatchNumberMode BatchNumberMode { get; set; }
        public decimal? VATBase { get; set; } = 0;
        public decimal? VATAmount { get; set; } = 0;
        public decimal? VATRate { get; set; } = 0;
        /// <summary>
        /// CompoundId null marks a top-level line. A non-null value ties this line to a parent
        /// item, whose ComponentItems list holds its children, starting empty.
        /// </summary>
        public string? CompoundId { get; set; } = null;
        public InvoiceItem? CompoundItem { get; set; } = null;
        public List<InvoiceItem> ComponentItems { get; set; } = new List<InvoiceItem>();
        public string Type { get; set; } = string.Empty;
        public int VoucherType { get; set; } = 0;
        public string? AdvanceId { get; set; } = null;
        public string AdvanceNumber { get; set; } = string.Empty;
        public int? AdvanceYear { get; set; } = null;
        public bool? IsAdvanceWholesale { get; set; } = null;
        /// <summary>
        /// Unlike the price fields above, this starts as null, so "no adjustment" is kept apart
        /// from a zero price.
        /// </summary>
        public decimal? SmallAdjustmentItemPrice { get; set; } = null;
        public int SmallAdjustmentItemPriceSource { get; set; } = 0;
        public string SmallAdjustmentVATRateId { get; set; } = string.Empty;
        /// <summary>
        /// Optional reference to the document this line was copied from; type, year and consecutive
        /// number start as null, and the number text starts empty.
        /// </summary>
        public ItemCopyDocumentType? ConnectedDocumentType { get; set; } = null;
        public int? ConnectedDocumentYear { get; set; } = null;
        public int? ConnectedDocumentConsecutiveNr { get; set; } = null;
        public string ConnectedDocumentNumber { get; set; } = string.Empty;
        public bool IsLoyalityBenefit { get; set; } = false;
        public bool IsCommissionItem { get; set; } = false;
        /// <summary>
        /// Declared as a non-nullable string but initialised to null, so readers must handle null
        /// EAN values.
        /// </summary>
        public string EAN { get; set; } = null;
        /// <summary>
        /// The nine sale-price slots, PurchasePrice and ReturnFee all start as null and are not
        /// derived from the other prices in this type.
        /// </summary>
        public decimal? SalePrice1 { get; set; } = null;
        public decimal? SalePrice2 { get; set; } = null;
        public decimal? SalePrice3 { get; set; } = null;
        public decimal? SalePrice4 { get; set; } = null;
        public decimal? SalePrice5 { get; set; } = null;
        public decimal? SalePrice6 { get; set; } = null;
        public decimal? SalePrice7 { get; set; } = null;
        public decimal? SalePrice8 { get; set; } = null;
        public decimal? SalePrice9 { get; set; } = null;
        public decimal? PurchasePrice { get; set; } = null;
        public decimal? ReturnFee { get; set; } = null;
        public bool PrintOnIssueNote { get; set; } = false;

        /// <summary>
        /// Navigation to the owning invoice, without an initializer, so it is null until assigned
        /// or loaded.
        /// </summary>
        public Invoice Invoice { get; set; }
    }
}
