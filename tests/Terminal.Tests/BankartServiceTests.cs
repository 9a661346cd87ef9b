/*
 * Runs card payments through BankartPosTerminalService and checks the result it reports and the
 * terminal logs it saves. One test talks over the network to a local BankartTerminal through the
 * real NetworkPosTerminal. The others replace IPosTerminal with a Proxy that fails to start or
 * answers every Send with NAK. In every test, the IMediator proxy receives each
 * SetPOSTerminalLogCommand and the hardware cache proxy returns a single Bankart device. The
 * service reports its outcome through callbacks, so each test awaits a TaskCompletionSource with a
 * timeout.
 */
using System.Text;
using GeneratedLocalization.miteRen.Common.Localization;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Services;
using miteRen.Infrastructure.Client.Services.PosTerminal;
using miteRen.Logger.Interfaces;
using TerminalStandIns;

namespace Terminal.Tests;

/// <summary>
/// A card payment through the program's BankartPosTerminalService and NetworkPosTerminal to the
/// Bankart stand-in; the terminal log is saved through the mediator.
/// </summary>
public sealed class BankartServiceTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own terminal, started in the constructor and stopped in Dispose.
    /// The payment test reads the listening port from Port after the start.
    /// </summary>
    private readonly BankartTerminal _terminal = new(0) { CardDelayMs = 2000 };

    /// <summary>
    /// Makes code-page encodings available to Encoding.GetEncoding for the whole process, once
    /// before the first instance is built.
    /// </summary>
    static BankartServiceTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    /// <summary>
    /// A constructor cannot await, so the start is blocked on; the terminal must be listening
    /// before a test reads its Port.
    /// </summary>
    public BankartServiceTests() => _terminal.StartAsync().Wait();

    public void Dispose() => _terminal.Stop();

    [Fact]
    public async Task PaymentCompletesForTheRequestedAmountAndIsLogged()
    {
        var logs = new List<InvoicePosTerminalLogDto>();
        // Settings is the empty JSON object, so the device carries no extra settings, only the
        // loopback address and the local terminal's port.
        var hardware = new PosHardwareDto { TypeId = POSTerminal.Bankart.ToString(), IP = "127.0.0.1", Port = _terminal.Port, DeviceName = "Bankart", Id = "1", Settings = "{}" };
        // The mediator proxy casts every call's first argument to SetPOSTerminalLogCommand and
        // echoes its log as a success. The list is locked because those calls may come from other
        // threads than the test's.
        var service = new BankartPosTerminalService(new NetworkPosTerminal(new CommonLocalizer(null!)), new KeyClientLocalizer(),
            Proxy<ILogger>.Create(_ => null), Proxy<IMediator>.Create(a =>
            {
                var log = ((SetPOSTerminalLogCommand)a[0]!).Log;
                lock (logs) logs.Add(log);
                return Task.FromResult(Result<InvoicePosTerminalLogDto>.Success(log));
            }), 100, Proxy<IPosHardwareCacheService>.Create(_ => Task.FromResult(new List<PosHardwareDto> { hardware })));

        // The result arrives through the callback. TrySetResult keeps a repeated call from
        // throwing, and the 20-second WaitAsync keeps a lost callback from hanging the test.
        var finished = new TaskCompletionSource<POSTerminalResponseDto>();
        await service.ExecutePaymentRequest("INV-1", 12.50m, r => finished.TrySetResult(r));
        var result = await finished.Task.WaitAsync(TimeSpan.FromSeconds(20));

        Assert.True(result.Success, service.LastErrorMessage + " / " + service.LastMessage);
        var answer = Assert.IsType<POSTerminalResponse>(result.Response);
        // 12.50 is sent as 1250 minor units, zero-padded to twelve digits.
        Assert.Equal("000000001250", answer.TransactionAmount1);
        // The payment's log must be saved under its invoice id and under the transaction number
        // the terminal answered with.
        lock (logs) Assert.Contains(logs, l => l.InvoiceId == "INV-1" && l.TransactionId == answer.TransactionNumber);
    }

    [Fact]
    public async Task TheTerminalLogIsSavedAgainAfterASaveThatThrew()
    {
        var threw = new TaskCompletionSource();
        var savedAgain = new TaskCompletionSource();
        // InitTerminal answers with an error text, so the payment fails before anything is sent;
        // every other member returns null.
        var terminal = Proxy<IPosTerminal>.Create((m, _) => m.Name == nameof(IPosTerminal.InitTerminal) ? Task.FromResult("Connection refused") : null);
        var service = new BankartPosTerminalService(terminal, new KeyClientLocalizer(), Proxy<ILogger>.Create(_ => null), Proxy<IMediator>.Create(a =>
            {
                // TrySetResult succeeds only on the first call, so only the first save throws;
                // every later call marks savedAgain and succeeds.
                if (threw.TrySetResult()) throw new IOException("The database is locked.");
                savedAgain.TrySetResult();
                return Task.FromResult(Result<InvoicePosTerminalLogDto>.Success(((SetPOSTerminalLogCommand)a[0]!).Log));
            }), 100, Proxy<IPosHardwareCacheService>.Create(_ => Task.FromResult(new List<PosHardwareDto> { new() { TypeId = POSTerminal.Bankart.ToString(), Settings = "{}" } })));

        // The payment fails at once; its messages reach the log in a batch whose save throws.
        await service.ExecutePaymentRequest("INV-3", 12.50m, _ => { });
        await threw.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // A new message after the failed save; the test then needs the mediator to be called again
        // within 10 seconds.
        service.LastMessage = "Processing";

        await savedAgain.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task ASaveOfTheLastPaymentsLogLeavesTheNextPaymentsLogInPlace()
    {
        var firstSave = new TaskCompletionSource();
        var release = new TaskCompletionSource();
        var savedNext = new TaskCompletionSource();
        var terminal = Proxy<IPosTerminal>.Create((m, _) => m.Name == nameof(IPosTerminal.InitTerminal) ? Task.FromResult("Connection refused") : null);
        var service = new BankartPosTerminalService(terminal, new KeyClientLocalizer(), Proxy<ILogger>.Create(_ => null), Proxy<IMediator>.Create(a =>
            {
                var log = ((SetPOSTerminalLogCommand)a[0]!).Log;
                if (log.InvoiceId == "INV-5") savedNext.TrySetResult();
                // The first save is held open until release is set; every later save completes at
                // once.
                return firstSave.TrySetResult() ? release.Task.ContinueWith(_ => Result<InvoicePosTerminalLogDto>.Success(log)) : Task.FromResult(Result<InvoicePosTerminalLogDto>.Success(log));
            }), 100, Proxy<IPosHardwareCacheService>.Create(_ => Task.FromResult(new List<PosHardwareDto> { new() { TypeId = POSTerminal.Bankart.ToString(), Settings = "{}" } })));

        // The next payment starts while the log of the last one is being saved.
        await service.ExecutePaymentRequest("INV-4", 12.50m, _ => { });
        await firstSave.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // INV-5 starts while INV-4's log save is still pending, and only then is that save let
        // finish.
        await service.ExecutePaymentRequest("INV-5", 7m, _ => { });
        release.SetResult();

        // INV-5's log must still reach the mediator after INV-4's delayed save completes.
        await savedNext.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task ATerminalThatAnswersEveryRequestWithNakFailsThePayment()
    {
        // Init and Read answer with empty text, Send answers Success with the single ASCII NAK
        // byte, and every other member returns a completed task.
        var terminal = Proxy<IPosTerminal>.Create((m, _) => m.Name switch
        {
            nameof(IPosTerminal.InitTerminal) or nameof(IPosTerminal.Read) => Task.FromResult(string.Empty),
            nameof(IPosTerminal.Send) => Task.FromResult((POSTerminalResponseType.Success, "\x15")),
            _ => Task.CompletedTask,
        });
        var service = new BankartPosTerminalService(terminal, new KeyClientLocalizer(), Proxy<ILogger>.Create(_ => null),
            Proxy<IMediator>.Create(a => Task.FromResult(Result<InvoicePosTerminalLogDto>.Success(((SetPOSTerminalLogCommand)a[0]!).Log))), 100,
            Proxy<IPosHardwareCacheService>.Create(_ => Task.FromResult(new List<PosHardwareDto> { new() { TypeId = POSTerminal.Bankart.ToString(), Settings = "{}" } })));

        var finished = new TaskCompletionSource<POSTerminalResponseDto>();
        // The returned task is not awaited; the outcome is taken only from the callback.
        _ = service.ExecutePaymentRequest("INV-2", 12.50m, r => finished.TrySetResult(r));
        var result = await finished.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.False(result.Success);
        // A payment whose every request is refused with NAK must end with ConfirmationError as its
        // local error id.
        Assert.Equal((int)POSTerminalResponseType.ConfirmationError, Assert.IsType<POSTerminalResponse>(result.Response).LocalErrorId);
    }
}
