using miteRen.Device.Common.Utilities;

namespace miteRen.Infrastructure.Client.Services.PosTerminal;

/// <summary>
/// Terminal replies for the simulated payment (ExecutePaymentRequestNoPOS, no terminal attached):
/// the acknowledgement of the request, the card and PIN prompts ("20") and answer frames ("10") in
/// the field layout that POSTerminalHelper.ParseResponse reads. An answer carries the requested amount
/// (ForAmount).
/// </summary>
internal static class BankartTestResponse
{
    public static readonly string POSTerminalTestResponsePayment = ControlCharacters.ACK.ToString();
    public const string ShowCardResponse = "20000000VSTAVI/POTEGNI KART.";
    public const string ShowEnterPinResponse = "20000000VNESI PIN";

    public static readonly string PosTerminalTestApprovedResponsePayment = Answer("VISA", "411111******1111", "00", "0");
    public static readonly string PosTerminalTestApprovedPinResponsePayment = Answer("VISA", "411111******1111", "00", "1");
    public static readonly string PosTerminalTestPartialApprovedResponsePayment = Answer("VISA", "411111******1111", "10", "0");
    public static readonly string PosTerminalTestApprovedResponseMaestroPayment = Answer("MAESTRO", "679999******0019", "00", "0");
    public static readonly string PosTerminalTestApprovedPinResponseMaestroPayment = Answer("MAESTRO", "679999******0019", "00", "1");
    public static readonly string PosTerminalTestPartialApprovedResponseMaestroPayment = Answer("MAESTRO", "679999******0019", "10", "0");

    /// <summary>
    /// Header: identifier, terminal, source, sequence, sale, flag, transaction number, batch, date
    /// (ddMMyy) and time; then the FS-separated fields by position.
    /// </summary>
    private static string Answer(string acquirer, string cardNumber, string responseCode, string pinFlag)
    {
        var fields = Enumerable.Repeat(string.Empty, 57).ToArray();
        fields[0] = "10" + "01" + "00" + "0001" + "01" + "00" + "000123" + "0001" + DateTime.Now.ToString("ddMMyy") + DateTime.Now.ToString("HHmmss");
        fields[3] = "2";
        fields[4] = "978";
        fields[5] = "C";
        fields[6] = cardNumber;
        fields[7] = "2912";
        fields[10] = "123456";
        fields[11] = "12345678";
        fields[12] = "000000000001";
        fields[13] = acquirer;
        fields[20] = responseCode == "00" ? "ODOBRENO" : "DELNO ODOBRENO";
        fields[28] = responseCode;
        fields[29] = "0";
        fields[35] = pinFlag;
        return string.Join(ControlCharacters.FS, fields);
    }

    /// <summary>The reply with the amount (field 1) of an answer set to the requested one; prompts have no fields.</summary>
    public static string ForAmount(string reply, decimal amount)
    {
        var fields = reply.Split(ControlCharacters.FS);
        if (fields.Length > 1) fields[1] = POSTerminalHelper.GetTransactionAmount(amount);
        return string.Join(ControlCharacters.FS, fields);
    }
}
