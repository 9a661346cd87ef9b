/*
 * One row of an item list; strings start empty, and price and quantity start at zero rather than
 * null.
 */
namespace miteRen.Presentation.Client.Model.Register
{
    public class ItemListItemModel
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string MeasurementUnit { get; set; } = string.Empty;
        public decimal? Price { get; set; } = decimal.Zero;
        public decimal? Quantity { get; set; } = decimal.Zero;
    }
}
