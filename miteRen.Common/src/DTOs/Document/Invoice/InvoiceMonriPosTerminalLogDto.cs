/*
 * Records the fields reported for one card transaction on a Monri terminal. Amounts are held as
 * whole integers, unlike the decimal amounts in the other terminal logs, and the optional amounts
 * default to null so that an unreported value can be told apart from zero.
 */
namespace miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Utils;
using System;

public class InvoiceMonriPosTerminalLogDto
{
    /// <summary>
    /// GuidHelper.GetUUID is called for each new instance, so a log has an Id before it is saved; a
    /// deserialized value replaces it.
    /// </summary>
    public string Id { get; set; } = GuidHelper.GetUUID();
    public string TerminalId { get; set; } = String.Empty;
    public int RequestedAmount { get; set; } = 0;
    public int AuthorizedAmount { get; set; } = 0;
    public string CurrencyLabel { get; set; } = String.Empty;
    public string PAN { get; set; } = String.Empty;
    public string CardExpirationDate { get; set; } = String.Empty;
    public string ApprovalCode { get; set; } = String.Empty;
    public string AuthorizationSequence { get; set; } = String.Empty;
    public int InvoiceNumber { get; set; } = 0;
    public int BatchNumber { get; set; } = 0;
    public string Status { get; set; } = String.Empty;
    public string CardName { get; set; } = String.Empty;
    /// <summary>
    /// Defaults to DateTime.MinValue rather than null, so an unset date has to be detected by
    /// comparing against MinValue.
    /// </summary>
    public DateTime TransactionDate { get; set; } = DateTime.MinValue;
    public string HostLogicalId { get; set; } = String.Empty;
    public string MID { get; set; } = String.Empty;
    public string AuthorizationMessage { get; set; } = String.Empty;
    public string AcquirerResponseCode { get; set; } = String.Empty;
    public string CardIssuerMerchantId { get; set; } = String.Empty;
    public string AuthorizationResultCode { get; set; } = String.Empty;
    public string AuthorizationResultCodeString { get; set; } = String.Empty;
    public string SelectedLanguage { get; set; } = String.Empty;
    public int Type { get; set; } = 0;
    public bool ContactlessDevice { get; set; } = false;
    public string PinBlock { get; set; } = String.Empty;
    public bool PrintAuthorizationResultCode { get; set; } = false;
    public string AcquirerName { get; set; } = String.Empty;
    public string ReferenceNumber { get; set; } = String.Empty;
    public string AdditionalCardInfo { get; set; } = String.Empty;
    public int InstalmentCount { get; set; } = 0;
    /// <summary>
    /// The nullable amounts in this group stay null unless they are assigned.
    /// </summary>
    public int? NfcAvailableOfflineSpendingAmount { get; set; } = null;
    public int? GracePeriod { get; set; } = null;
    public string AcquirerDisplayName { get; set; } = String.Empty;
    public string AcquirerTicketText { get; set; } = String.Empty;
    public int? CashbackAmount { get; set; } = null;
    public int? AccountBalance { get; set; } = null;
    public int? TipAmount { get; set; } = null;
    public int? DiscountAmount { get; set; } = null;
}
