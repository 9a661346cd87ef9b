/*
 * Carries an item's price and discount figures, both as sold and as on the price list, with and
 * without VAT, plus the source price list and description texts. Nullable amounts start at zero
 * rather than null, and all four flags start false.
 */
namespace miteRen.Common.DTOs
{
    public class PriceAndDiscountInfoForItemDto
    {
        public string ItemCode { get; set; } = string.Empty;
        public decimal? SellingPrice { get; set; } = 0;
        public decimal? PricelistSellingPrice { get; set; } = 0;
        public decimal? SellingPriceWithoutVAT { get; set; } = 0;
        public decimal? PricelistSellingPriceWithoutVAT { get; set; } = 0;
        public decimal? Discount { get; set; } = 0;
        public decimal? PricelistDiscount { get; set; } = 0;
        public PriceListBaseDto? Pricelist { get; set; }
        public string PriceDescription { get; set; } = "";
        public string DiscountDescription { get; set; } = "";

        public string ForcedPriceList { get; set; } = string.Empty;
        public bool DiscountToZero { get; set; } = false;
        public bool DisableManualItemDiscount { get; set; } = false;
        public bool SpecialOffer { get; set; } = false;
    }
}
