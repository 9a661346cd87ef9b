/*
 * Holds one payment toward an invoice: its method code, an optional resolved method object, the
 * amount and terminal identifiers. InvoiceDto.PaymentMethods reads the name from PaymentMethodObj.
 */
namespace miteRen.Common.DTOs.Document.Invoice;
public class InvoicePaymentDto
{
    public string Id { get; set; } = string.Empty;
    public string PaymentMethod { get; set; } = string.Empty;
    public PaymentMethodDto? PaymentMethodObj { get; set; }
    public decimal? Amount { get; set; }
    public string InvoiceId { get; set; } = string.Empty;
    public string TerminalId { get; set; } = string.Empty;
    public string EcrId { get; set; } = string.Empty;
    public string TransactionId { get; set; } = string.Empty;
    public string RefferenceId { get; set; } = string.Empty;
    public string CardNumber { get; set; } = string.Empty;
    public int AutoPayments { get; set; }
}
