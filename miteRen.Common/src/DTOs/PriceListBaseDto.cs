/*
 * Id, name and discounts-to-zero flag; PriceListDto extends it.
 */
namespace miteRen.Common.DTOs
{
    public class PriceListBaseDto
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public bool DiscountsToZero { get; set; }
    }
}
