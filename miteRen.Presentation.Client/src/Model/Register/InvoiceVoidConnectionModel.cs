/*
 * Holds the form inputs that identify an invoice for a void link: year, date, premise, device and
 * number.
 */
namespace miteRen.Presentation.Client.Model.Register
{
    public class InvoiceVoidConnectionModel
    {
        public int SelectedYear { get; set; }
        public string BusinessPremise { get; set; } = string.Empty;
        public string ElectronicDevice { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;
        public DateTime SelectedDate { get; set; }
    }
}
