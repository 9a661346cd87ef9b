/*
 * Describes one invoice line on top of the shared document item, adding advance, small-adjustment,
 * sale-price, commission and variant data. Its derived members compute a margin and display text
 * from prices held here and on the base.
 */
namespace miteRen.Common.DTOs.Document.Invoice;

using System.Collections.Generic;
using Extensions;
using Enumerations;
using System;

public class InvoiceItemDto : DocumentItemDto
{
    public string AdvanceId { get; set; }
    public int? AdvanceYear { get; set; }
    public bool? IsAdvanceWholesale { get; set; }
    public string AdvanceNumber { get; set; } = string.Empty;
    public decimal? SmallAdjustmentItemPrice { get; set; }
    public int SmallAdjustmentItemPriceSource { get; set; }
    public bool SmallAdjustment { get; set; }
    public string SmallAdjustmentVATRateId { get; set; } = string.Empty;
    public string EAN { get; set; }
    public bool IsCommissionItem { get; set; }
    public bool PrintOnIssueNote { get; set; }
    public decimal? SalePrice1 { get; set; }
    public decimal? SalePrice2 { get; set; }
    public decimal? SalePrice3 { get; set; }
    public decimal? SalePrice4 { get; set; }
    public decimal? SalePrice5 { get; set; }
    public decimal? SalePrice6 { get; set; }
    public decimal? SalePrice7 { get; set; }
    public decimal? SalePrice8 { get; set; }
    public decimal? SalePrice9 { get; set; }
    public decimal? PurchasePrice { get; set; }
    /// <summary>
    /// Null unless both prices are present and non-zero, which also prevents division by zero. A
    /// purchase price of 80 with a price without VAT of 100 gives (100 - 80) / 80 = 0.25.
    /// </summary>
    public decimal? Margin
    {
        get
        {
            if (PurchasePrice != 0 && PurchasePrice != null && PriceWithoutVAT != 0 && PriceWithoutVAT != null)
                return (PriceWithoutVAT - PurchasePrice) / PurchasePrice;
            return null;
        }
    }
    public string MarginText
    {
        get
        {
            const int percent = 100;
            if (Margin == null)
                return string.Empty;
            // Scales the margin ratio to a percentage with two decimals, so 0.25 becomes "25.00
            // %". The decimal separator follows the current culture.
            return $"{Margin * percent:0.00} %";
        }
    }
    public string InvoiceId { get; set; }
    public string ItemPriceCalculationDescriptionCalc
    {
        get
        {
            // Only manually entered prices get the fixed manual-entry text. When
            // PricelistItemPrice is positive, that text is followed by the stored description and
            // the price passed through RoundTo2. Every other source returns the stored description
            // unchanged.
            if (ItemPriceSource == (int)ItemPriceSourceEnum.ManuallyEntered)
            {
                return PricelistItemPrice > 0 ? $"ROČNI VPIS CENE (Cena iz cenika {ItemPriceCalculationDescription}: {PricelistItemPrice.RoundTo2()})" : "ROČNI VPIS CENE";
            }
            return ItemPriceCalculationDescription;
        }
    }
    public bool IsLoyalityBenefit { get; set; }
    public bool IsVoucher { get => VoucherType != VoucherType.None; }
    public bool IsAdvance { get => Type == "V"; }
    /// <summary>
    /// Nested lines of the same type; new instances start with an empty list rather than null.
    /// </summary>
    public List<InvoiceItemDto> SubItems { get; set; } = new List<InvoiceItemDto>();
    public string Color { get; set; } = string.Empty;
    public string Size { get; set; } = string.Empty;
}
