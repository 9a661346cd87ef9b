/*
 * Quantity input with a count of decimal places; the quantity may be null.
 */
namespace miteRen.Presentation.Client.Model.Register
{
    public class ItemQuantityModel
    {
        public decimal? Quantity { get; set; }
        public int NumberOfDecimals { get; set; }
    }
}
