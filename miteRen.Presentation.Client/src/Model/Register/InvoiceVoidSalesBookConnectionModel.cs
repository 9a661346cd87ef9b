/*
 * Form fields for linking a void to a sales-book invoice; the date is nullable so it can start
 * unset.
 */
namespace miteRen.Presentation.Client.Model.Register
{
    public class InvoiceVoidSalesBookConnectionModel
    {
        public DateTime? InvoiceDate { get; set; }
        public string InvoiceNumber { get; set; } = string.Empty;
        public string SetNumber { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
    }
}
