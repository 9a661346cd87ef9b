/*
 * Holds one card terminal response as 64 text fields plus three local values, and offers static
 * helpers for the terminal protocol: zero-padded amount formatting, mapping a currency label to an
 * ISO 4217 numeric code, and rebuilding the raw response by joining the 64 fields. The fields are
 * declared in the same order BuildResponseAsString writes them, so a new field must go into both
 * places at the matching position. LocalErrorId, ResponseAsString and LocalPrint are not part of
 * the joined response.
 */
using System.Globalization;

namespace miteRen.Common.DTOs.Document.Invoice
{
    public class SlipDto
    {
        /// <summary>
        /// Every protocol field is kept as a string and defaults to empty, so BuildResponseAsString
        /// writes an empty slot for a value that never arrived.
        /// </summary>
        public string Identifier { get; set; } = string.Empty;
        public string TerminalID { get; set; } = string.Empty;
        public string SourceID { get; set; } = string.Empty;
        public string SequentialNumber { get; set; } = string.Empty;
        public string TransactionType { get; set; } = string.Empty;
        public string TransactionFlag { get; set; } = string.Empty;
        public string TransactionNumber { get; set; } = string.Empty;
        public string BatchNumber { get; set; } = string.Empty;
        public string TransactionDate { get; set; } = string.Empty;
        public string TransactionTime { get; set; } = string.Empty;
        public string TransactionAmount1 { get; set; } = string.Empty;
        public string AmountExponent { get; set; } = string.Empty;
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
        /// <summary>
        /// Not written by BuildResponseAsString; being nullable, it tells an unset value apart from
        /// any number.
        /// </summary>
        public int? LocalErrorId { get; set; }
        /// <summary>
        /// BuildResponseAsString returns its string without assigning it here; callers store it
        /// themselves when they need it.
        /// </summary>
        public string ResponseAsString { get; set; } = string.Empty;
        public bool LocalPrint { get; set; }

        /// <summary>
        /// Pads with leading zeros to width digits using the invariant culture, so 1234 becomes
        /// '000000001234'. A longer number is not cut, so 1234 with width 2 stays '1234', and a
        /// negative value gets a minus sign in front of the padded digits.
        /// </summary>
        public static string FormatAmount(int amount, int width = 12)
        {
            return amount.ToString($"D{width}", CultureInfo.InvariantCulture);
        }

        public static string MapCurrencyLabelToIsoNumeric(string currencyLabel)
        {
            // Null, empty or blank input returns an empty string.
            if (string.IsNullOrWhiteSpace(currencyLabel))
                return string.Empty;

            // Matching ignores surrounding spaces and case, so ' eur ' maps to '978', and an
            // all-digit label such as ' 978 ' comes back trimmed as '978'.
            var value = currencyLabel.Trim().ToUpperInvariant();
            if (value.All(char.IsDigit))
                return value;

            // Only EUR, USD and GBP are mapped; any other label is returned exactly as passed in,
            // untrimmed and in its original case, so ' chf ' stays ' chf '.
            return value switch
            {
                "EUR" => "978",
                "USD" => "840",
                "GBP" => "826",
                _ => currencyLabel
            };
        }

        /// <summary>
        /// Rebuilds the raw terminal response by joining the 64 protocol fields with the ASCII file
        /// separator character 0x1C, which gives 63 separators; empty fields still take their slot,
        /// so field positions stay fixed for a parser that splits on the same character.
        /// </summary>
        public static string BuildResponseAsString(SlipDto s)
        {
            var separator = "\x1C";
            var lines = new List<string>
            {
                s.Identifier, s.TerminalID, s.SourceID, s.SequentialNumber, s.TransactionType,
                s.TransactionFlag, s.TransactionNumber, s.BatchNumber, s.TransactionDate, s.TransactionTime,
                s.TransactionAmount1, s.AmountExponent, s.AmountCurrency, s.CardDataSource, s.CardNumber,
                s.ExpirationDate, s.AuthorizationCode, s.TIDNumber, s.MIDNumber, s.CompanyName,
                s.DisplayMessage, s.InputData, s.EMVData, s.EMVAID, s.EMVTVR, s.EMVCVMR, s.EMVTC,
                s.SignatureLinePrintFlag, s.AcquirerName, s.DebitTransactionCount, s.DebitTransactionAmount,
                s.RefundTransactionCount, s.RefundTransactionAmount, s.MoreMessagesFlag, s.InstallmentsNumber,
                s.FullResponseCode, s.TransactionStatus, s.SPDHTerminalTotals, s.SPDHostTotals,
                s.PINBlock, s.CardholderName, s.RRN, s.PINFlag, s.TransactionAmount2, s.PayservicesData,
                s.AvailableBalance, s.OfflineCryptogram, s.LoyaltyData, s.FormattedTextToPrint,
                s.DCCNumber, s.DCCProvider, s.DCCExchangeRate, s.DCCExchangeRateDate, s.DCCMarkUpPercent,
                s.DCCAmount, s.DCCDisclaimer, s.DCCStatus, s.DCCCurrencySymbol, s.InstantPaymentReference,
                s.PersonalVehicleCardData, s.MifareCardType, s.MifareCardUID, s.F4GCode, s.RadcomTransportationSpecificData
            };

            // string.Join writes a null entry as empty, so a field set to null still keeps its
            // position.
            return string.Join(separator, lines);
        }
    }
}
