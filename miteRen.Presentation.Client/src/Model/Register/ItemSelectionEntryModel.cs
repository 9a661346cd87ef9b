/*
 * Quantity, price and discount inputs for one entry, each nullable so it can stay empty.
 */
namespace miteRen.Presentation.Client.Model.Register
{
    public sealed class ItemSelectionEntryModel
    {
        public decimal? Quantity { get; set; }

        public decimal? Price { get; set; }

        public decimal? Discount { get; set; }
    }
}
