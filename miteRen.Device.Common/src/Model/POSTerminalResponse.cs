/*
 * Holds a reply from a POS payment terminal as flat string fields, plus a nullable LocalErrorId
 * and a LocalPrint flag that are not strings. PaymentSuccess judges the outcome from
 * TransactionFlag alone and reads no other field. The class is marked Serializable, so the whole
 * record, ResponseAsString included, can pass through serializers that check for that attribute.
 */
namespace miteRen.Device.Common.Model;
[Serializable]
public class POSTerminalResponse
{
    /// <summary>
    /// Identifier defaults to "10" and AmountExponent to "+0"; every other string starts empty, so
    /// a field that is never assigned reads as an empty string rather than null.
    /// </summary>
    public string Identifier { get; set; } = "10";
    public string TerminalID { get; set; } = string.Empty;
    public string SourceID { get; set; } = string.Empty;
    /// <summary>
    /// SequentialNumber and TransactionType are strings here, while POSTerminalRequest keeps them
    /// as an int and an enum, so matching a reply to its request needs a conversion in between.
    /// </summary>
    public string SequentialNumber { get; set; } = string.Empty;
    public string TransactionType { get; set; } = string.Empty;
    public string TransactionFlag { get; set; } = string.Empty;
    public string TransactionNumber { get; set; } = string.Empty;
    public string BatchNumber { get; set; } = string.Empty;
    public string TransactionDate { get; set; } = string.Empty;
    public string TransactionTime { get; set; } = string.Empty;
    /// <summary>
    /// The amount stays text together with AmountExponent and AmountCurrency; nothing in this class
    /// turns it into a decimal, so callers must parse it themselves.
    /// </summary>
    public string TransactionAmount1 { get; set; } = string.Empty;
    public string AmountExponent { get; set; } = "+0";
    public string AmountCurrency { get; set; } = string.Empty;
    public string CardDataSource { get; set; } = string.Empty;
    public string CardNumber { get; set; } = string.Empty;
    public string ExpirationDate { get; set; } = string.Empty;
    public string AuthorizationCode { get; set; } = string.Empty;
    public string TIDNumber { get; set; } = string.Empty;
    public string MIDNumber { get; set; } = string.Empty;
    public string CompanyName { get; set; } = string.Empty;
    public string DisplayMessage { get; set; } = string.Empty;
    public string InputData { get; set; } = string.Empty;
    public string EMVData { get; set; } = string.Empty;
    public string EMVAID { get; set; } = string.Empty;
    public string EMVTVR { get; set; } = string.Empty;
    public string EMVCVMR { get; set; } = string.Empty;
    public string EMVTC { get; set; } = string.Empty;
    public string SignatureLinePrintFlag { get; set; } = string.Empty;
    public string AcquirerName { get; set; } = string.Empty;
    public string DebitTransactionCount { get; set; } = string.Empty;
    public string DebitTransactionAmount { get; set; } = string.Empty;
    public string RefundTransactionCount { get; set; } = string.Empty;
    public string RefundTransactionAmount { get; set; } = string.Empty;
    public string MoreMessagesFlag { get; set; } = string.Empty;
    public string InstallmentsNumber { get; set; } = string.Empty;
    public string FullResponseCode { get; set; } = string.Empty;
    public string TransactionStatus { get; set; } = string.Empty;
    public string SPDHTerminalTotals { get; set; } = string.Empty;
    public string SPDHostTotals { get; set; } = string.Empty;
    public string PINBlock { get; set; } = string.Empty;
    public string CardholderName { get; set; } = string.Empty;
    public string RRN { get; set; } = string.Empty;
    public string PINFlag { get; set; } = string.Empty;
    public string TransactionAmount2 { get; set; } = string.Empty;
    public string PayservicesData { get; set; } = string.Empty;
    public string AvailableBalance { get; set; } = string.Empty;
    public string OfflineCryptogram { get; set; } = string.Empty;
    public string LoyaltyData { get; set; } = string.Empty;
    public string FormattedTextToPrint { get; set; } = string.Empty;
    public string DCCNumber { get; set; } = string.Empty;
    public string DCCProvider { get; set; } = string.Empty;
    public string DCCExchangeRate { get; set; } = string.Empty;
    public string DCCExchangeRateDate { get; set; } = string.Empty;
    public string DCCMarkUpPercent { get; set; } = string.Empty;
    public string DCCAmount { get; set; } = string.Empty;
    public string DCCDisclaimer { get; set; } = string.Empty;
    public string DCCStatus { get; set; } = string.Empty;
    public string DCCCurrencySymbol { get; set; } = string.Empty;
    public string InstantPaymentReference { get; set; } = string.Empty;
    public string PersonalVehicleCardData { get; set; } = string.Empty;
    public string MifareCardType { get; set; } = string.Empty;
    public string MifareCardUID { get; set; } = string.Empty;
    public string F4GCode { get; set; } = string.Empty;
    public string RadcomTransportationSpecificData { get; set; } = string.Empty;
    public string ResponseAsString { get; set; } = string.Empty;

    /// <summary>
    /// Null means no local error id was set; because the type is nullable, an id of 0 stays
    /// distinct from the absence of one.
    /// </summary>
    public int? LocalErrorId { get; set; }

    public bool LocalPrint { get; set; }

    /// <summary>
    /// True only when TransactionFlag is exactly "02" or "03", compared with ordinal string
    /// equality, so "2", " 02", an empty flag or null all count as no success, whatever
    /// FullResponseCode or TransactionStatus hold.
    /// </summary>
    public bool PaymentSuccess()
    {
        return (new[] { "02", "03" }).Contains(TransactionFlag);
    }
}
