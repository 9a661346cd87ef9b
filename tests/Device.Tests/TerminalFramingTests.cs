/*
 * Checks the framing used to talk to a card terminal. A request is sent as STX, fixed-width header
 * fields, an FS-separated amount, ETX and an XOR checksum. Responses are checked against that
 * checksum and unwrapped, a byte stream is split into frames, and answers are parsed by field
 * position.
 */
using System.Globalization;
using System.Text;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Utilities;

namespace Device.Tests;

public class TerminalFramingTests
{
    /// <summary>
    /// On .NET, code pages such as 28592 are only available after this provider is registered.
    /// </summary>
    static TerminalFramingTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    private static string Frame(string payload)
    {
        var body = "\x02" + payload + "\x03";
        // This helper takes the LRC over the whole body, including the start and end bytes.
        return body + (char)POSTerminalHelper.CalculateLRC(body);
    }

    [Fact]
    public void Sale_request_is_framed_with_header_fields_and_lrc()
    {
        var request = new POSTerminalRequest("INV-1", 12.50m) { SequentialNumber = 7 };

        var frame = POSTerminalHelper.MakeRequest(request);

        // The amount 12.50 is sent as 1250 cents zero-padded to 12 digits, and sequence number 7
        // is sent as "0007".
        Assert.StartsWith("\x02\x02" + "000000" + "0007" + "01" + "1" + "00" + "\x1C" + "000000001250", frame);
        Assert.Equal('\x03', frame[^2]);
        byte lrc = 0;
        // The check XORs the bytes that follow the two leading STX, up to and including ETX.
        foreach (var b in Encoding.GetEncoding(28592).GetBytes(frame[2..^1])) lrc ^= b;
        Assert.Equal(lrc, (byte)frame[^1]);
    }

    [Fact]
    public void Response_frame_is_validated_and_unwrapped()
    {
        var frame = Frame("2200000000Busy");

        Assert.Equal((PosResponseValid.Valid, "2200000000Busy"), POSTerminalHelper.ValidateResponse("\x06" + frame));
        Assert.Equal(PosResponseValid.IncorrectLRC, POSTerminalHelper.ValidateResponse(frame[..^1] + "X").Item1);
        Assert.Equal(PosResponseValid.NAK, POSTerminalHelper.ValidateResponse("\x15").Item1);
        // Leading garbage is skipped, a lone NAK counts as a frame, and the unfinished trailing
        // frame is left out.
        Assert.Equal([frame, "\x15", frame], POSTerminalHelper.ExtractFrames("garbage" + frame + "\x15" + frame + "\x02" + "10").ToArray());
    }

    [Fact]
    public void Answer_amount_is_read_in_cents_under_a_culture_with_a_decimal_point()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The text "000000001250" must read as 1250 cents, which is 12.50, whatever the culture's
        // decimal separator; the original culture is restored in finally.
        try { Assert.Equal(12.50m, POSTerminalHelper.GetTransactionAmount("000000001250")); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Answer_fields_are_parsed_by_position()
    {
        var fields = Enumerable.Repeat("", 56).ToArray();
        // The first field is a 36-character header read by position. Within it sit sequence 0007,
        // transaction 123456, batch 0001, date 261213 and time 101500.
        fields[0] = "10" + "01" + "02" + "0007" + "01" + "00" + "123456" + "0001" + "261213" + "101500";
        fields[1] = "000000001250";
        fields[6] = "************1234";
        fields[20] = " ODOBRENO ";

        var parsed = POSTerminalHelper.ParseResponse(string.Join('\x1C', fields));
        var answer = Assert.IsType<POSTerminalResponse>(parsed.ResponseData);

        Assert.Equal(PosResponseType.Answer, parsed.Type);
        Assert.Equal(("0007", "123456", "0001", "261213", "101500"), (answer.SequentialNumber, answer.TransactionNumber, answer.BatchNumber, answer.TransactionDate, answer.TransactionTime));
        Assert.Equal(("000000001250", "************1234", "ODOBRENO"), (answer.TransactionAmount1, answer.CardNumber, answer.DisplayMessage));

        var error = POSTerminalHelper.ParseResponse("22010200Card declined");
        Assert.Equal((PosResponseType.Error, "Card declined"), (error.Type, error.Message));
        // A 36-character answer header with no fields after it yields no response data.
        Assert.Null(POSTerminalHelper.ParseResponse("10" + new string('0', 34)).ResponseData);
    }
}
