/*
 * Extends InvoiceDto with register-only data: a terminal slip text, a legal person, an optional
 * full-void override and an optional return amount.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Presentation.Client.Model.Register
{
    public class RegisterInvoice : InvoiceDto
    {
        public string TerminalSlip { get; set; } = string.Empty;
        public LegalPersonDto LegalPerson { get; set; }
        public bool? IsFullVoidOverride { get; set; }
        public decimal? ReturnAmount { get; set; }
    }
}
