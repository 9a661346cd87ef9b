/*
 * Builds and reads the framed text messages exchanged with a payment terminal. Outgoing messages
 * are STX, FS-separated fields, ETX and a one-byte XOR checksum from CalculateLRC, with one more
 * STX put in front after the checksum is taken. Incoming text is cut into frames by ExtractFrames
 * or GetLastMessage, unwrapped and checked by ValidateResponse, and classified by ParseResponse,
 * which hands answers to ParseResponseAnswer to fill a POSTerminalResponse field by field. The
 * other helpers convert amounts and dates to and from the terminal's digit strings and turn stored
 * JSON slips into POSTerminalSlipContent records.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Enums;

namespace miteRen.Device.Common.Utilities;

public static class POSTerminalHelper
{
    /// <summary>
    /// Result of ParseResponse: Type stays Answer unless the code is hold, error or cancel, Message
    /// holds the text after the eight-character header for those codes, and ResponseData is set
    /// only for code 10 and is null when that answer has too few fields.
    /// </summary>
    public class TerminalParseResponse
    {
        public PosResponseType Type { get; set; } = PosResponseType.Answer;
        public string Message { get; set; } = string.Empty;
        public object ResponseData { get; set; }
    }

    /// <summary>
    /// Builds a fixed message with code 23 and three zero pairs. Its checksum over '23000000' plus
    /// ETX is 0x32 ^ 0x33 = 0x01, the six '0' bytes cancel out, and 0x01 ^ 0x03 gives an LRC of
    /// 0x02.
    /// </summary>
    public static string MakeCancelRequest()
    {
        var requestString = new StringBuilder();

        requestString.Append(ControlCharacters.STX);
        requestString.Append("23");
        requestString.Append("00");
        requestString.Append("00");
        requestString.Append("00");
        requestString.Append(ControlCharacters.ETX);

        var message = requestString.ToString();
        var lrc = CalculateLRC(message);
        message += LatinCE.GetString(new byte[] {lrc});

        // The leading STX is added after the LRC is computed, so it lies outside the checksum;
        // MakeRequest frames its message the same way.
        message = ControlCharacters.STX + message;

        return message;
    }

    /// <summary>
    /// Writes a fixed header followed by FS-separated fields; an empty field still gets its FS, so
    /// every later field keeps its position. A null request gives an empty string.
    /// </summary>
    public static string MakeRequest(POSTerminalRequest request)
    {
        var requestString = string.Empty;

        if (request != null)
        {
            var requestData = new StringBuilder();

            requestData.Append(ControlCharacters.STX);
            requestData.Append(request.Identifier);
            requestData.Append(request.TerminalID);
            requestData.Append(request.SourceID);
            // The sequence number is zero-padded to four digits and the transaction type to two,
            // so 7 becomes '0007'; PadLeft never shortens, so larger values come out longer.
            requestData.Append(request.SequentialNumber.ToString().PadLeft(4, '0'));
            requestData.Append(((int) request.TransactionType).ToString().PadLeft(2, '0'));
            requestData.Append((int) request.PrinterFlag);
            requestData.Append(request.CashierID);

            if (!string.IsNullOrEmpty(request.TransactionNumber))
                requestData.Append(request.TransactionNumber);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.TransactionAmount1))
                requestData.Append(request.TransactionAmount1.PadLeft(12, '0'));

            requestData.Append(ControlCharacters.FS);

            requestData.Append(ControlCharacters.FS);

            // Exponent and currency are written only when amount 1 is present. The exponent must
            // be a sign plus one digit, such as '-2'; anything else, empty included, becomes '+0'.
            if (!string.IsNullOrEmpty(request.TransactionAmount1))
            {
                var exponent = string.IsNullOrEmpty(request.AmountExponent) ? "+0" : request.AmountExponent;
                if (exponent.Length != 2 || (exponent[0] != '+' && exponent[0] != '-') || !char.IsDigit(exponent[1])) exponent = "+0";
                requestData.Append(exponent);
            }

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.TransactionAmount1))
            {
                // An empty currency becomes '978'; a shorter code is zero-padded, so '8' becomes
                // '008', and a longer one is kept unchanged.
                var currency = string.IsNullOrEmpty(request.AmountCurrency) ? "978" : request.AmountCurrency;
                if (currency.Length != 3) currency = currency.PadLeft(3, '0');
                requestData.Append(currency);
            }

            requestData.Append(ControlCharacters.FS);
            requestData.Append(ControlCharacters.FS);
            requestData.Append(ControlCharacters.FS);
            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.AuthorizationCode))
                requestData.Append(request.AuthorizationCode);

            requestData.Append(ControlCharacters.FS);
            requestData.Append(ControlCharacters.FS);
            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.InputLabel))
                requestData.Append(request.InputLabel);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.InsurancePolicyNumber))
                requestData.Append(request.InsurancePolicyNumber);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.InstallmentsNumber))
                requestData.Append(request.InstallmentsNumber);

            requestData.Append(ControlCharacters.FS);
            requestData.Append(ControlCharacters.FS);

            requestData.Append(request.LanguageID);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.PrintData))
                requestData.Append(request.PrintData);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.CashierID2))
                requestData.Append(request.CashierID2);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.TransactionAmount2))
                requestData.Append(request.TransactionAmount2.PadLeft(12, '0'));

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.PayservicesData))
                requestData.Append(request.PayservicesData);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.TransactionActivationCode))
                requestData.Append(request.TransactionActivationCode);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.InstantPaymentReference))
                requestData.Append(request.InstantPaymentReference);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.QRCodeData))
                requestData.Append(request.QRCodeData);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.SpecificProcessingFlag))
                requestData.Append(request.SpecificProcessingFlag);

            requestData.Append(ControlCharacters.FS);

            if (!string.IsNullOrEmpty(request.RadcomTransportationSpecificData))
                requestData.Append(request.RadcomTransportationSpecificData);

            requestData.Append(ControlCharacters.FS);
            requestData.Append(ControlCharacters.ETX);

            requestString = requestData.ToString();

            var lrc = CalculateLRC(requestString);
            requestString += LatinCE.GetString(new byte[] {lrc});

            requestString = ControlCharacters.STX + requestString;
        }

        return requestString;
    }

    /// <summary>
    /// XORs every byte after the first (the leading STX) through ETX, appending ETX first if the
    /// message lacks it. Encoding with LatinCE keeps one byte per character. An empty message
    /// throws, since after ETX is appended there is no byte at index 1.
    /// </summary>
    public static byte CalculateLRC(string message)
    {
        if (!message.EndsWith(ControlCharacters.ETX)) message += ControlCharacters.ETX;

        var dataBytes = LatinCE.GetBytes(message);

        var lrc = dataBytes[1];

        for (var i = 2; i < dataBytes.Length; i++) lrc = (byte) (lrc ^ dataBytes[i]);

        return lrc;
    }

    /// <summary>
    /// Unwraps one frame, optionally preceded by ACK, returning the payload without STX, ETX and
    /// LRC; a leading NAK is reported with the text unchanged. The checks run in order: STX at the
    /// start, LRC as the last character, then ETX before it. An empty string throws on the first
    /// index.
    /// </summary>
    public static (PosResponseValid, string) ValidateResponse(string response)
    {
        if (response[0] == ControlCharacters.NAK) return (PosResponseValid.NAK, response);

        if (response[0] == ControlCharacters.ACK) response = response.Remove(0, 1);

        // The checksum input is taken while the STX is still present, because CalculateLRC skips
        // index 0.
        var allDataWithoutLastChars = response.Remove(response.Length - 1, 1);

        if (response[0] == ControlCharacters.STX)
            response = response.Remove(0, 1);
        else
            return (PosResponseValid.Invalid, response);

        var lrc = (char) CalculateLRC(allDataWithoutLastChars);

        if (response[response.Length - 1] == lrc)
            response = response.Remove(response.Length - 1, 1);
        else
            return (PosResponseValid.IncorrectLRC, response);

        if (response[response.Length - 1] == ControlCharacters.ETX)
            response = response.Remove(response.Length - 1, 1);
        else
            return (PosResponseValid.Invalid, response);

        return (PosResponseValid.Valid, response);
    }

    /// <summary>
    /// Returns the last complete frame (STX through ETX plus the LRC character) from accumulated
    /// text, a lone NAK, or an empty string when no complete frame is present.
    /// </summary>
    public static string GetLastMessage(string response)
    {
        var result = string.Empty;
        if (string.IsNullOrEmpty(response)) return string.Empty;

        // A trailing NAK right after ETX is the LRC of a frame whose checksum equals NAK, so it
        // counts as NAK only when ETX does not precede it.
        if (response[response.Length - 1] == ControlCharacters.NAK &&
            (response.Length < 2 || response[response.Length - 2] != ControlCharacters.ETX))
            return ControlCharacters.NAK.ToString();

        if (response.Contains(ControlCharacters.STX) && response.Contains(ControlCharacters.ETX))
        {
            var startingIndex = response.LastIndexOf(ControlCharacters.STX);
            // A final STX that follows ETX is the LRC of the frame before it, so the search steps
            // back to the earlier STX; the payload '23000000' has LRC 0x02, which is STX, and hits
            // this case.
            if (startingIndex == response.Length - 1 && startingIndex > 0 &&
                response[startingIndex - 1] == ControlCharacters.ETX)
            {
                var previousIndex = response.LastIndexOf(ControlCharacters.STX, startingIndex - 1);
                if (previousIndex >= 0) startingIndex = previousIndex;
            }
            var etxIndex = response.IndexOf(ControlCharacters.ETX, startingIndex);
            // One character must follow ETX for the LRC; length etxIndex - startingIndex + 2 spans
            // STX through LRC.
            if (etxIndex > startingIndex && response.Length > etxIndex + 1)
                try
                {
                    result = response.Substring(startingIndex, etxIndex - startingIndex + 2);
                }
                catch
                {
                    // ignored
                }
        }

        return result;
    }

    /// <summary>
    /// Classifies an unframed payload, such as ValidateResponse returns, by its first two
    /// characters: 20 hold, 22 error and 24 cancel keep the text from index 8, and 10 is parsed as
    /// an answer. Any other code leaves an Answer with no data. A hold, error or cancel payload
    /// shorter than eight characters throws.
    /// </summary>
    public static TerminalParseResponse ParseResponse(string response)
    {
        var parseResponse = new TerminalParseResponse();

        if (response.StartsWith("20"))
        {
            parseResponse.Type = PosResponseType.Hold;
            parseResponse.Message = response.Substring(8);
        }

        if (response.StartsWith("22"))
        {
            parseResponse.Type = PosResponseType.Error;
            parseResponse.Message = response.Substring(8);
        }

        if (response.StartsWith("24"))
        {
            parseResponse.Type = PosResponseType.Cancel;
            parseResponse.Message = response.Substring(8);
        }

        if (response.StartsWith("10")) parseResponse.ResponseData = ParseResponseAnswer(response);

        return parseResponse;
    }

    /// <summary>
    /// Returns null when fewer than 56 FS fields arrive; field 56 is optional. Field 0 is a
    /// 36-character header read by position (2+2+2+4+2+2+6+4+6+6), so a shorter header throws.
    /// Fields 2, 8, 9, 14 to 19 and 21 are not read.
    /// </summary>
    private static POSTerminalResponse ParseResponseAnswer(string response)
    {
        var posResponse = new POSTerminalResponse();
        posResponse.ResponseAsString = response;

        var responseSplit = response.Split(ControlCharacters.FS);
        if (responseSplit.Length < 56) return null;

        posResponse.Identifier = responseSplit[0].Substring(0, 2);
        posResponse.TerminalID = responseSplit[0].Substring(2, 2);
        posResponse.SourceID = responseSplit[0].Substring(4, 2);
        posResponse.SequentialNumber = responseSplit[0].Substring(6, 4);
        posResponse.TransactionType = responseSplit[0].Substring(10, 2);
        posResponse.TransactionFlag = responseSplit[0].Substring(12, 2);
        posResponse.TransactionNumber = responseSplit[0].Substring(14, 6);
        posResponse.BatchNumber = responseSplit[0].Substring(20, 4);
        posResponse.TransactionDate = responseSplit[0].Substring(24, 6);
        posResponse.TransactionTime = responseSplit[0].Substring(30, 6);
        
        posResponse.TransactionAmount1 = responseSplit[1];
        
        posResponse.AmountExponent = responseSplit[3];
        posResponse.AmountCurrency = responseSplit[4];
        posResponse.CardDataSource = responseSplit[5];
        posResponse.CardNumber = responseSplit[6];
        posResponse.ExpirationDate = responseSplit[7];
        
        posResponse.AuthorizationCode = responseSplit[10];
        posResponse.TIDNumber = responseSplit[11];
        posResponse.MIDNumber = responseSplit[12];
        posResponse.CompanyName = responseSplit[13];
        posResponse.DisplayMessage = responseSplit[20].Trim();
        posResponse.InputData = responseSplit[22];
        posResponse.EMVData = responseSplit[23];
        // The EMV values are read as the hex string that follows each tag-and-length marker. When
        // a marker is missing or its value is cut short, the field is left empty.
        if (!string.IsNullOrEmpty(posResponse.EMVData))
        {
            // Each length is twice the count in the marker's last two digits, since values are hex
            // text: 07 gives 14 characters, 05 gives 10, 03 gives 6 and 08 gives 16.
            posResponse.EMVAID = GetEmvValue(posResponse.EMVData, "8407", 14);
            
            posResponse.EMVTVR = GetEmvValue(posResponse.EMVData, "9505", 10);
            posResponse.EMVCVMR = GetEmvValue(posResponse.EMVData, "9F3403", 6);
            
            posResponse.EMVTC = GetEmvValue(posResponse.EMVData, "2608", 16);
        }
        posResponse.SignatureLinePrintFlag = responseSplit[24];
        // A non-empty field 25 is read by position: 10 characters of acquirer name, then a 4-digit
        // count and a 12-digit amount for debits and again for refunds, 42 characters in all; a
        // shorter value throws.
        if (!string.IsNullOrEmpty(responseSplit[25]))
        {
            posResponse.AcquirerName = responseSplit[25].Substring(0, 10);
            posResponse.DebitTransactionCount = responseSplit[25].Substring(10, 4);
            posResponse.DebitTransactionAmount = responseSplit[25].Substring(14, 12);
            posResponse.RefundTransactionCount = responseSplit[25].Substring(26, 4);
            posResponse.RefundTransactionAmount = responseSplit[25].Substring(30, 12);
        }
        
        posResponse.MoreMessagesFlag = responseSplit[26];
        posResponse.InstallmentsNumber = responseSplit[27];
        posResponse.FullResponseCode = responseSplit[28];
        posResponse.TransactionStatus = responseSplit[29];
        posResponse.SPDHTerminalTotals = responseSplit[30];
        posResponse.SPDHostTotals = responseSplit[31];
        posResponse.PINBlock = responseSplit[32];
        posResponse.CardholderName = responseSplit[33];
        posResponse.RRN = responseSplit[34];
        posResponse.PINFlag = responseSplit[35];
        posResponse.TransactionAmount2 = responseSplit[36];
        posResponse.PayservicesData = responseSplit[37];
        posResponse.AvailableBalance = responseSplit[38];
        posResponse.OfflineCryptogram = responseSplit[39];
        posResponse.LoyaltyData = responseSplit[40];
        posResponse.FormattedTextToPrint = responseSplit[41];
        posResponse.DCCNumber = responseSplit[42];
        posResponse.DCCProvider = responseSplit[43];
        posResponse.DCCExchangeRate = responseSplit[44];
        posResponse.DCCExchangeRateDate = responseSplit[45];
        posResponse.DCCMarkUpPercent = responseSplit[46];
        posResponse.DCCAmount = responseSplit[47];
        posResponse.DCCDisclaimer = responseSplit[48];
        posResponse.DCCStatus = responseSplit[49];
        posResponse.DCCCurrencySymbol = responseSplit[50];
        posResponse.InstantPaymentReference = responseSplit[51];
        posResponse.PersonalVehicleCardData = responseSplit[52];
        posResponse.MifareCardType = responseSplit[53];
        posResponse.MifareCardUID = responseSplit[54];
        posResponse.F4GCode = responseSplit[55];
        posResponse.RadcomTransportationSpecificData = responseSplit.Length > 56 ? responseSplit[56] : string.Empty;

        return posResponse;
    }

    /// <summary>
    /// Takes the length characters right after the first ordinal match of marker.
    /// </summary>
    private static string GetEmvValue(string emvData, string marker, int length)
    {
        var index = emvData.IndexOf(marker, StringComparison.Ordinal);
        if (index < 0 || index + marker.Length + length > emvData.Length) return string.Empty;
        return emvData.Substring(index + marker.Length, length);
    }

    /// <summary>
    /// Formats with two decimals in the current culture, strips either separator and zero-pads, so
    /// 12.5 gives '1250' and then '000000001250'; longer values are not cut.
    /// </summary>
    public static string GetTransactionAmount(decimal transactionAmount, int length = 12)
    {
        return transactionAmount.ToString("0.00").Replace(",", "").Replace(".", "").PadLeft(length, '0');
    }

    public static decimal GetTransactionAmount(string transactionAmount)
    {
        decimal amount = 0.0m;
        try
        {
            // Inserts a decimal point before the last two digits, so "000000001250" becomes 12.50
            // in any culture. Input that cannot be parsed gives 0.
            amount = Convert.ToDecimal(transactionAmount.PadLeft(12, '0').Insert(10, "."), CultureInfo.InvariantCulture);
        }
        catch
        {
        }
        return amount;
    }

    /// <summary>
    /// Code page 28592 (ISO-8859-2) maps each character to one byte, so checksum bytes line up with
    /// string positions.
    /// </summary>
    private static readonly Encoding LatinCE = Encoding.GetEncoding(28592);

    /// <summary>
    /// Blank input gives an empty list, a JSON array gives one slip per element, any other JSON
    /// value one slip, and non-JSON text a single slip carrying that text with no response.
    /// </summary>
    public static IReadOnlyList<POSTerminalSlipContent> ParseSlips(string serializedSlips)
    {
        if (string.IsNullOrWhiteSpace(serializedSlips))
        {
            return Array.Empty<POSTerminalSlipContent>();
        }

        try
        {
            using var document = JsonDocument.Parse(serializedSlips);
            var root = document.RootElement;

            if (root.ValueKind == JsonValueKind.Array)
            {
                var slips = new List<POSTerminalSlipContent>();
                // AddRange runs ParseSlip on every element before the using declaration disposes
                // the JsonDocument, after which its elements can no longer be read.
                slips.AddRange(root.EnumerateArray().Select(ParseSlip));
                return slips;
            }

            return [ParseSlip(root)];
        }
        catch (JsonException)
        {
            return [new POSTerminalSlipContent(null, serializedSlips)];
        }
    }

    /// <summary>
    /// Objects are deserialized into a POSTerminalResponse with default options, keeping the raw
    /// JSON as text if that fails; strings give their value, null gives empty text, and other kinds
    /// keep their raw JSON.
    /// </summary>
    private static POSTerminalSlipContent ParseSlip(JsonElement slip)
    {
        if (slip.ValueKind == JsonValueKind.Object)
        {
            try
            {
                var parsedResponse = JsonSerializer.Deserialize<POSTerminalResponse>(slip);
                return new POSTerminalSlipContent(parsedResponse, string.Empty);
            }
            catch (JsonException)
            {
                return new POSTerminalSlipContent(null, slip.GetRawText());
            }
        }

        if (slip.ValueKind == JsonValueKind.String)
        {
            return new POSTerminalSlipContent(null, slip.GetString() ?? string.Empty);
        }

        if (slip.ValueKind is JsonValueKind.Null or JsonValueKind.Undefined)
        {
            return new POSTerminalSlipContent(null, string.Empty);
        }

        return new POSTerminalSlipContent(null, slip.GetRawText());
    }

    /// <summary>
    /// Reads date as ddMMyy and time as HHmmss, placing two-digit years in 2000 to 2099. Empty,
    /// short, non-numeric or out-of-range values give null.
    /// </summary>
    public static DateTime? GetDateTime(string date, string time)
    {
        try
        {
            if (!string.IsNullOrEmpty(date) && !string.IsNullOrEmpty(time))
                return new DateTime(2000 + Convert.ToInt16(date.Substring(4, 2)),
                    Convert.ToInt16(date.Substring(2, 2)),
                    Convert.ToInt16(date.Substring(0, 2)),
                    Convert.ToInt16(time.Substring(0, 2)),
                    Convert.ToInt16(time.Substring(2, 2)),
                    Convert.ToInt16(time.Substring(4, 2)));
        }
        catch
        {
        }
        return null;
    }

    /// <summary>
    /// Splits a buffer into frames lazily. A NAK at the scan position is yielded alone; otherwise
    /// text before the next STX is skipped and a frame runs from STX through the first ETX plus one
    /// LRC character. Scanning stops at the first incomplete frame, so a partial one at the end is
    /// not yielded.
    /// </summary>
    public static IEnumerable<string> ExtractFrames(string buffer)
    {
        if (string.IsNullOrEmpty(buffer))
        {
            yield break;
        }

        var index = 0;

        while (index < buffer.Length)
        {
            var ch = buffer[index];

            if (ch == ControlCharacters.NAK)
            {
                yield return ControlCharacters.NAK.ToString();
                index++;
                continue;
            }

            var stx = ch == ControlCharacters.STX
                ? index
                : buffer.IndexOf(ControlCharacters.STX, index);

            if (stx < 0)
            {
                yield break;
            }

            var etx = buffer.IndexOf(ControlCharacters.ETX, stx + 1);

            if (etx < 0)
            {
                yield break;
            }

            var lrcPos = etx + 1;

            if (lrcPos >= buffer.Length)
            {
                yield break;
            }

            var len = lrcPos - stx + 1;
            var frame = buffer.Substring(stx, len);

            frame = buffer.Substring(stx, (lrcPos - stx) + 1);
            yield return frame;

            // Scanning resumes after the LRC, so an LRC equal to STX or NAK is never taken as the
            // start of a new frame.
            index = lrcPos + 1;
        }
    }
}
