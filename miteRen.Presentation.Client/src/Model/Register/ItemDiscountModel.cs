/*
 * Price and discount inputs, all nullable so any field can be left empty.
 */
namespace miteRen.Presentation.Client.Model.Register
{
    public class ItemDiscountModel
    {
        public decimal? Price { get; set; }
        public decimal? PriceWithDiscount { get; set; }
        public decimal? Discount { get; set; }
        public decimal? DiscountInPercentage { get; set; }
    }
}
