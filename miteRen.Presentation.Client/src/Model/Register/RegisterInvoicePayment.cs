/*
 * Adds an icon string, empty by default, to an invoice payment.
 */
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Presentation.Client.Model.Register
{
    public class RegisterInvoicePayment : InvoicePaymentDto
    {
        public string Icon { get; set; } = string.Empty;
    }
}
