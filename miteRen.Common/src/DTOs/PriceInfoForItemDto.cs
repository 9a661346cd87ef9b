/*
 * Price figures for one item, as sold and as listed, with and without VAT, plus discount,
 * descriptions and source price list; amounts start at zero, and HasDiscount and DiscountToZero
 * start false.
 */
namespace miteRen.Common.DTOs
{
    public class PriceInfoForItemDto
    {
        public string ItemCode { get; set; } = string.Empty;
        public decimal? SellingPrice { get; set; } = 0;
        public decimal? PricelistSellingPrice { get; set; } = 0;
        public decimal? SellingPriceWithoutVAT { get; set; } = 0;
        public decimal? PricelistSellingPriceWithoutVAT { get; set; } = 0;
        public decimal? Discount { get; set; } = 0;
        public decimal? PricelistDiscount { get; set; } = 0;
        public string Description { get; set; } = "";
        public string DiscountDescription { get; set; } = "";
        public PriceListBaseDto? Pricelist { get; set; }

        public bool HasDiscount { get; set; } = false;
        public bool DiscountToZero { get; set; } = false;
    }
}
