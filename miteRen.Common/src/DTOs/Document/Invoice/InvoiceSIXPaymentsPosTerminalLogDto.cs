/*
 * Logs one SIX Payments terminal transaction on an invoice. Unlike the generic terminal log, it
 * stores the response directly as a string and adds a merchant slip, a void reference, a cashier
 * id and an authorization code.
 */
namespace miteRen.Common.DTOs.Document.Invoice;

using System;
using miteRen.Common.Utils;

public class InvoiceSIXPaymentsPosTerminalLogDto
{
    /// <summary>
    /// GuidHelper.GetUUID is called for each new instance, so the log carries its own Id before it
    /// is saved.
    /// </summary>
    public string Id { get; set; } = GuidHelper.GetUUID();
    public decimal? Amount { get; set; }
    public string CardName { get; set; } = string.Empty;
    public string PaymentVoid { get; set; } = string.Empty;
    public string VoidReference { get; set; } = string.Empty;
    public string TransactionId { get; set; } = string.Empty;
    public string ReferenceId { get; set; } = string.Empty;
    public string? PosRequest { get; set; } = string.Empty;
    public string? PosResponse { get; set; } = string.Empty;
    public string? Cashier { get; set; } = string.Empty;
    public string CashierId { get; set; } = string.Empty;
    public string Slip { get; set; } = string.Empty;
    public string MerchantSlip { get; set; } = string.Empty;
    public DateTime? DateTime { get; set; }
    public string DeviceId { get; set; } = string.Empty;
    public string TerminalId { get; set; } = string.Empty;
    public string EcrId { get; set; } = string.Empty;
    public string ErrorId { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
    public string InternalNumber { get; set; } = string.Empty;
    /// <summary>
    /// Stays null until set, whereas the generic terminal log defaults its InternalYear to 0.
    /// </summary>
    public int? InternalYear { get; set; }
    public string AutorizationCode { get; set; } = string.Empty;
    public string InvoiceId { get; set; } = string.Empty;
    public DateTime? When { get; set; }
}
