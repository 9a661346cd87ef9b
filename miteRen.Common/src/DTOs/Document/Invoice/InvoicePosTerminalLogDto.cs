/*
 * Logs one exchange with a card terminal on an invoice, keeping every raw terminal response in
 * Responses and exposing them together as a single JSON string.
 */
namespace miteRen.Common.DTOs.Document.Invoice;

using System;
using System.Collections.Generic;
using System.Text.Json;
using miteRen.Common.Utils;

public class InvoicePosTerminalLogDto
{
    public string Id { get; set; } = GuidHelper.GetUUID();
    public decimal? Amount { get; set; }
    public string CardName { get; set; } = string.Empty;
    public string PaymentVoid { get; set; } = string.Empty;
    public string TransactionId { get; set; } = string.Empty;
    public string RefferenceId { get; set; } = string.Empty;
    public string PosRequest { get; set; } = string.Empty;
    /// <summary>
    /// Has no setter and is re-serialized on each read with System.Text.Json, so it always matches
    /// Responses. An empty list gives "[]" and two replies give a JSON array of two strings.
    /// </summary>
    public string PosResponse { get => JsonSerializer.Serialize(Responses); }
    public string Cashier { get; set; } = string.Empty;
    public string Slip { get; set; } = string.Empty;
    public DateTime? DateTime { get; set; }
    public string DeviceId { get; set; } = string.Empty;
    public string TerminalId { get; set; } = string.Empty;
    public string EcrId { get; set; } = string.Empty;
    public string ErrorId { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
    public string InternalNumber { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to 0 rather than null, unlike the SIX log's InternalYear.
    /// </summary>
    public int? InternalYear { get; set; } = 0;
    public string InvoiceId { get; set; } = string.Empty;
    public DateTime? When { get; set; }
    public List<string> Responses { get; set; } = []; //List of all responses from pos terminal
}
