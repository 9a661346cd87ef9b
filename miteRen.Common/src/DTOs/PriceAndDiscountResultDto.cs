/*
 * Price and discount resolved for an item code; both stay null until set.
 */
namespace miteRen.Common.DTOs
{
    public class PriceAndDiscountResultDto
    {
        public string ItemCode { get; set; } = string.Empty;
        public decimal? Price { get; set; } = null;
        public decimal? Discount { get; set; } = null;
    }
}
