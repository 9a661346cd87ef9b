using Dratetia.ePay;
using Dratetia.ePay.Messages;
using TerminalStandIns;

namespace Devices.Tests;

/// <summary>A card sale cancelled through 007's ePayInterface against the Monri ePay stand-in (the sale itself: Terminal.Tests/CardSaleTests).</summary>
public sealed class MonriTerminalTests : IDisposable
{
    private readonly MonriTerminal _terminal = new(0) { CardDelayMs = 50 };
    private readonly ePayInterface _ePay = new(new NullLogger());

    public MonriTerminalTests()
    {
        _terminal.StartAsync().Wait();
        _ePay.SetUp(new ePayInterfaceSettings { IP = "127.0.0.1", Port = _terminal.Port, Timeout = 10000 });
        Assert.True(_ePay.OpenConnection());
    }

    public void Dispose()
    {
        _ePay.CloseConnection();
        _terminal.Stop();
    }

    [Fact]
    public async Task Cancel_during_the_card_prompt_aborts_the_sale()
    {
        // A 10-second card delay keeps the terminal at the card prompt long enough to cancel.
        _terminal.CardDelayMs = 10000;
        var prompted = new TaskCompletionSource();
        _ePay.InfoMessageReceived += (_, _) => prompted.TrySetResult();

        // PerformSale blocks, so it runs on another thread while the test waits for the first info
        // message.
        var sale = Task.Run(() => _ePay.PerformSale("T1", 990));
        await prompted.Task.WaitAsync(TimeSpan.FromSeconds(5));
        _ePay.CancelCommand();
        var result = await sale.WaitAsync(TimeSpan.FromSeconds(5));

        Assert.True(result.HasErrorOccured);
        Assert.Equal(ePayErrorMsg.ErrorReason.EcrAborted, result.ErrorMessage.Reason);
    }

    private sealed class NullLogger : IePayLogger
    {
        public void OnLog(LogLevel level, string name, string message, Exception e) { }
    }
}
