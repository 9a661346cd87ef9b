using miteRen.Common.Utils;

using System;

namespace miteRen.Common.DTOs
{
    /// <summary>
    /// Each new item gets a fresh UUID; copying must keep the Id if identity matters.
    /// </summary>
    public class PriceListItemDto
    {
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string ItemCode { get; set; } = string.Empty;
        public decimal? SellingPrice { get; set; } = 0;

        public decimal? SellingPriceWithoutVAT { get; set; } = 0;
        public decimal? DiscountPercent { get; set; } = 0;
        public bool? DiscountPercentToZero { get; set; } = false;

        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Nullable validity dates; null leaves that side of the period open.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Five fixed quantity-price tiers; 0 defaults read as unused tiers.
        /// </summary>
        public decimal? ThresholdQuantity1 { get; set; } = 0;
        public decimal? ThresholdQuantityPrice1 { get; set; } = 0;
        public decimal? ThresholdQuantity2 { get; set; } = 0;
        public decimal? ThresholdQuantityPrice2 { get; set; } = 0;
        public decimal? ThresholdQuantity3 { get; set; } = 0;
        public decimal? ThresholdQuantityPrice3 { get; set; } = 0;
        public decimal? ThresholdQuantity4 { get; set; } = 0;
        public decimal? ThresholdQuantityPrice4 { get; set; } = 0;
        public decimal? ThresholdQuantity5 { get; set; } = 0;
        public decimal? ThresholdQuantityPrice5 { get; set; } = 0;

        public string PriceListId { get; set; } = string.Empty;

        /// <summary>
        /// Artikel s popust ni mozen, ce je ta polje prazno.
        /// Ta polje je uporabljena za razlikovanje med dvemi razlicnimi arikli na posameznem cenniku
        /// tako da je id posameznega takega artikla zapisan v to polje.
        /// Pri default cenniku je to polje prazno.
        /// Pri iskanju pravega artikla to polje ne sme biti prazno.
        /// </summary>
        public string ForcedPriceList { get; set; } = string.Empty;

        public bool HasDiscount { get; set; } = false;
    }
}
