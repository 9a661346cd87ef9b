/*
 * Logs one card payment terminal transaction: amount, card name, the raw request and response sent
 * to and from the terminal, customer and merchant slips, terminal and error details, and the
 * invoice it belongs to by id and internal year and number. Each new record gets its id from
 * GuidHelper.GetUUID at construction.
 */
using miteRen.Common.Utils;

namespace miteRen.Common.DTOs.Document.Invoice;

public class InvoiceLannezoPosTerminalLogDto
{
    public string Id { get; set; } = GuidHelper.GetUUID();

    public decimal? Amount { get; set; }
    public string CardName { get; set; } = string.Empty;
    public string PaymentVoid { get; set; } = string.Empty;

    public string TransactionId { get; set; } = string.Empty;

    public string ReferenceId { get; set; } = string.Empty;

    public string PosRequest { get; set; } = string.Empty;

    public string PosResponse { get; set; } = string.Empty;

    public DateTime? DateTime { get; set; }

    public string Cashier { get; set; } = string.Empty;
    public string Slip { get; set; } = string.Empty;
    public string MerchantSlip { get; set; } = string.Empty;

    public string TerminalId { get; set; } = string.Empty;
    public string ErrorId { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;

    public int? InternalYear { get; set; }
    public string InternalNumber { get; set; } = string.Empty;
    public string InvoiceId { get; set; } = string.Empty;
    public DateTime? When { get; set; }
}
