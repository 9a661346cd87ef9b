/*
 * Holds one item's price within a price list: validity dates, selling price with and without VAT,
 * a discount percent with two flags, and five quantity thresholds, each paired with a price.
 */
using System;

using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Client.Entities
{
    /// <summary>
    /// Shema cen
    /// </summary>
    public class PriceListItem : IEntityWithId<string>
    {
        public string Id { get; set; } = string.Empty;
        public string ItemCode { get; set; } = string.Empty;

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// These nullable amounts start at zero rather than null, so an unset price reads as 0
        /// unless null is assigned explicitly.
        /// </summary>
        public decimal? SellingPrice { get; set; } = decimal.Zero;
        public decimal? SellingPriceWithoutVAT { get; set; } = decimal.Zero;
        public decimal? DiscountPercent { get; set; } = decimal.Zero;
        public bool? DiscountPercentToZero { get; set; } = false;
        public bool HasDiscount { get; set; } = false;

        /// <summary>
        /// Each ThresholdQuantityN is matched by number with ThresholdQuantityPriceN, so
        /// ThresholdQuantity2 goes with ThresholdQuantityPrice2. All five pairs default to zero.
        /// </summary>
        public decimal? ThresholdQuantity1 { get; set; } = decimal.Zero;
        public decimal? ThresholdQuantityPrice1 { get; set; } = decimal.Zero;

        public decimal? ThresholdQuantity2 { get; set; } = decimal.Zero;
        public decimal? ThresholdQuantityPrice2 { get; set; } = decimal.Zero;

        public decimal? ThresholdQuantity3 { get; set; } = decimal.Zero;
        public decimal? ThresholdQuantityPrice3 { get; set; } = decimal.Zero;

        public decimal? ThresholdQuantity4 { get; set; } = decimal.Zero;
        public decimal? ThresholdQuantityPrice4 { get; set; } = decimal.Zero;

        public decimal? ThresholdQuantity5 { get; set; } = decimal.Zero;
        public decimal? ThresholdQuantityPrice5 { get; set; } = decimal.Zero;

        public string PriceListId{ get; set; } = string.Empty;
    }
}
