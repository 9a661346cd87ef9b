/*
 * Price and discount for an item code, both null until set.
 */
namespace miteRen.Common.DTOs
{
    public class PricelistResultDto
    {
        public string ItemCode { get; set; } = string.Empty;
        public decimal? Price { get; set; } = null;
        public decimal? Discount { get; set; } = null;
    }
}
