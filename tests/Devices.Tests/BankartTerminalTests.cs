using System.Text;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.Enumerations;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Services;
using miteRen.Device.Common.Utilities;
using TerminalStandIns;

namespace Devices.Tests;

/// <summary>Card payments through 003's NetworkPosTerminal and POSTerminalHelper against the Bankart stand-in.</summary>
public sealed class BankartTerminalTests : IDisposable
{
    private readonly BankartTerminal _terminal = new(0) { CardDelayMs = 1000 };
    private readonly NetworkPosTerminal _pos = new(new CommonLocalizer(null!));

    static BankartTerminalTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    public BankartTerminalTests() => _terminal.StartAsync().Wait();

    public void Dispose()
    {
        _pos.Close();
        _terminal.Stop();
    }

    /// <summary>Sends the request and collects the terminal's frames (acknowledging each) until one of the given type arrives.</summary>
    private async Task<List<POSTerminalHelper.TerminalParseResponse>> Exchange(string request, PosResponseType until, bool receive = true)
    {
        var (result, reply) = await _pos.Send(request, default, receive);
        Assert.Equal(POSTerminalResponseType.Success, result);
        if (receive) Assert.StartsWith(ControlCharacters.ACK.ToString(), reply);
        var messages = new List<POSTerminalHelper.TerminalParseResponse>();
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!messages.Any(m => m.Type == until) && DateTime.UtcNow < deadline)
        {
            foreach (var frame in POSTerminalHelper.ExtractFrames(reply))
            {
                var (valid, payload) = POSTerminalHelper.ValidateResponse(frame);
                Assert.Equal(PosResponseValid.Valid, valid);
                await _pos.SendACK();
                messages.Add(POSTerminalHelper.ParseResponse(payload));
            }
            reply = await _pos.Read();
        }
        return messages;
    }

    [Fact]
    public async Task Card_sale_completes_for_the_requested_amount()
    {
        Assert.Equal("", await _pos.InitTerminal("127.0.0.1", _terminal.Port, "Bankart", "1"));

        var messages = await Exchange(POSTerminalHelper.MakeRequest(new POSTerminalRequest("INV-1", 12.50m)), PosResponseType.Answer);

        Assert.Equal([PosResponseType.Hold, PosResponseType.Answer], messages.Select(m => m.Type));
        var answer = Assert.IsType<POSTerminalResponse>(messages[^1].ResponseData);
        Assert.Equal(("000000001250", "978", "01"), (answer.TransactionAmount1, answer.AmountCurrency, answer.TransactionType));
        Assert.True(answer.PaymentSuccess());
        Assert.NotNull(POSTerminalHelper.GetDateTime(answer.TransactionDate, answer.TransactionTime));
    }

    [Fact]
    public async Task Cancel_request_during_the_card_prompt_ends_the_transaction()
    {
        _terminal.CardDelayMs = 10000;
        Assert.Equal("", await _pos.InitTerminal("127.0.0.1", _terminal.Port, "Bankart", "1"));

        var prompt = await Exchange(POSTerminalHelper.MakeRequest(new POSTerminalRequest("INV-2", 3.20m)), PosResponseType.Hold);
        Assert.Contains('/', prompt.Single().Message);
        var messages = await Exchange(POSTerminalHelper.MakeCancelRequest(), PosResponseType.Error, receive: false);

        Assert.Equal(PosResponseType.Error, messages.Single().Type);
    }
}
