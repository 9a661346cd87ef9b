using Dratetia.ePay;
using Dratetia.ePay.Messages;
using TerminalStandIns;

namespace Devices.Tests;

/// <summary>Card payments through 007's ePayInterface against the Monri ePay stand-in.</summary>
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
    public void Card_sale_completes_for_the_requested_amount_and_is_confirmed()
    {
        var sale = _ePay.PerformSale("T1", 1250);

        Assert.False(sale.HasErrorOccured, sale.ToString());
        var details = sale.TransactionDetails;
        Assert.Equal((1250, 1250, ePayTrRsp.TransactionStatus.Approved, ePayTrRsp.TransactionType.Sale),
            (details.RequestedAmount, details.AuthorizedAmount, details.Status, details.Type));
        Assert.True(_ePay.ConfirmTransaction(details.TerminalId, details.InvoiceNumber).WasConfirmed);

        // The confirm ends the exchange and closes the link; the next request reconnects on its own.
        var voided = _ePay.PerformVoid("T1", details.InvoiceNumber, 1250, 1250);
        Assert.False(voided.HasErrorOccured, voided.ToString());
        Assert.Equal((ePayTrRsp.TransactionType.Void, 1250), (voided.TransactionDetails.Type, voided.TransactionDetails.AuthorizedAmount));
        Assert.NotEqual(details.InvoiceNumber, voided.TransactionDetails.InvoiceNumber);
    }

    [Fact]
    public async Task Cancel_during_the_card_prompt_aborts_the_sale()
    {
        _terminal.CardDelayMs = 10000;
        var prompted = new TaskCompletionSource();
        _ePay.InfoMessageReceived += (_, _) => prompted.TrySetResult();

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
