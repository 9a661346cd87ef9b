/*
 * Runs a 12.50 card sale through the Monri, Lannezo and SIX terminal services, each against a
 * local counterpart, and checks the amount and the identifiers in the typed response. Sale turns
 * each service's completion callback into an awaitable result. Two more tests use
 * PosTerminalService over a SIX device that cannot start, and expect a payment and a void to end
 * through the cancelled callback rather than the finished one.
 */
using System.Net;
using System.Net.Sockets;
using Dratetia.ePay.Messages;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Infrastructure.Client.Services.PosTerminal;
using miteRen.Logger.Interfaces;
using TerminalStandIns;

namespace Terminal.Tests;

/// <summary>
/// A card sale through the program's Monri, Lannezo and SIX terminal services, each against its stand-in.
/// </summary>
public sealed class CardSaleTests
{
    /// <summary>
    /// A logger whose every call returns null. It holds no state, so all tests share it.
    /// </summary>
    private static readonly ILogger Logger = Proxy<ILogger>.Create(_ => null);

    [Fact]
    public async Task MonriSaleIsApprovedAndConfirmedForTheAmount()
    {
        // MonriTerminal gets CardDelayMs 200, and its Port is read after StartAsync.
        var terminal = new MonriTerminal(0) { CardDelayMs = 200 };
        await terminal.StartAsync();
        try
        {
            var hardware = new PosHardwareDto { TypeId = POSTerminal.Monri.ToString(), IP = "127.0.0.1", Port = terminal.Port, Settings = """{"TerminalId":"T1"}""" };
            var service = new MonriPosTerminalService(Logger, new KeyClientLocalizer(), Proxy<IMediator>.Create(_ => null));

            var result = await Sale(a => service.BeginTransaction(hardware, 12.50m, a));

            Assert.True(result.Success, service.LastErrorMessage + " / " + service.LastMessage);
            var answer = Assert.IsType<ePayTrRsp>(result.Response);
            // 12.50 is authorized as 1250 minor units, and the transaction must be a sale.
            Assert.Equal((1250, ePayTrRsp.TransactionType.Sale), (answer.AuthorizedAmount, answer.Type));
        }
        finally { terminal.Stop(); }
    }

    [Fact]
    public async Task LannezoSaleSucceedsForTheAmountWithBasicAuth()
    {
        // Binds to port 0 so the system picks a free port, reads that port and releases it,
        // because LannezoTerminal is given an explicit port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // The credentials match the Username and Password in the device's Settings, so the
        // basic-auth check passes.
        var terminal = new LannezoTerminal(port, "pos", "secret");
        await terminal.StartAsync();
        try
        {
            var hardware = new PosHardwareDto { TypeId = POSTerminal.Lannezo.ToString(), IP = "127.0.0.1", Port = port, Settings = """{"Username":"pos","Password":"secret"}""" };
            // The factory proxy answers every CreateClient call with a new HttpClient.
            var service = new LannezoPosTerminalService(Proxy<IHttpClientFactory>.Create(_ => new HttpClient()), new KeyClientLocalizer(), Proxy<IAppService>.Create(_ => null));

            var result = await Sale(a => service.BeginTransaction(hardware, 12.50m, a));

            Assert.True(result.Success, service.LastErrorMessage + " / " + service.LastMessage);
            var answer = Assert.IsType<LannezoResponse>(result.Response).SaleToPOIResponse.PaymentResponse;
            Assert.Equal(12.50m, answer.PaymentResult.AmountsResp.AuthorizedAmount);
            Assert.NotEmpty(answer.POIData.POITransactionID.TransactionId);
        }
        finally { terminal.Stop(); }
    }

    [Fact]
    public async Task SixDebitCompletesForTheAmountOnceConnected()
    {
        var hardware = new PosHardwareDto { TypeId = POSTerminal.SIXPayments.ToString(), IP = "127.0.0.1", Settings = "{}" };
        // Calls with a single string argument get default print settings; every other call gets an
        // empty report list.
        var print = Proxy<IPosPrintService>.Create(a => a.Length == 1 && a[0] is string
            ? Task.FromResult(new PrintSettingsDto())
            : Task.FromResult<List<PosReport>?>([]));
        var service = new SIXPaymentsPosTerminalService(new KeyClientLocalizer(), Proxy<IMediator>.Create(_ => null), print, Logger);

        await service.InitializeTerminal(hardware);
        // Polls for the connection up to 100 times at 50 ms, about 5 seconds, then sells whether
        // or not it connected; a failed sale is reported by the assertion.
        for (var i = 0; i < 100 && !service.PosTerminalConnected(); i++) await Task.Delay(50);
        var result = await Sale(a => service.BeginTransaction(12.50m, a));

        Assert.True(result.Success, service.LastErrorMessage + " / " + service.LastMessage);
        var answer = Assert.IsType<SIX.TimApi.TransactionResponse>(result.Response);
        Assert.Equal(12.50m, answer.Amount!.Value);
        // The completed debit must carry a transaction sequence number.
        Assert.NotEmpty(answer.TransactionInformation!.TransSeq);
    }

    [Fact]
    public async Task APaymentOnASixTerminalThatFailedToStartIsReportedCancelled()
    {
        var service = SixTerminalWithoutSettings();
        // Loads the device through the mediator and tries to start it, which fails because the
        // settings are missing.
        await service.SetPOSTerminal();

        var outcome = new TaskCompletionSource<string>();
        // Whichever callback fires first fixes the outcome. It must be "cancelled" within 5
        // seconds.
        await service.BeginTransaction("INV-1", 12.50m, _ => outcome.TrySetResult("finished"), transactionCancelledAction: () => outcome.TrySetResult("cancelled"));

        Assert.Equal("cancelled", await outcome.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task AVoidOnASixTerminalThatFailedToStartIsReportedCancelled()
    {
        var service = SixTerminalWithoutSettings();
        await service.SetPOSTerminal();

        var outcome = new TaskCompletionSource<string>();
        // Voids a 12.50 payment with transaction id 1001; here too the cancelled callback must
        // fire, not the finished one.
        await service.VoidTransaction("INV-2", new InvoicePaymentDto { Amount = 12.50m, TransactionId = "1001" }, true, _ => outcome.TrySetResult("finished"), () => outcome.TrySetResult("cancelled"));

        Assert.Equal("cancelled", await outcome.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    /// <summary>
    /// The terminal service over a SIX terminal on USB whose settings hold no terminal id yet, so
    /// starting it throws.
    /// </summary>
    private static PosTerminalService SixTerminalWithoutSettings()
    {
        // The device has a type but no Settings.
        var hardware = new PosHardwareDto(PosDeviceType.POSTerminal) { TypeId = POSTerminal.SIXPayments.ToString() };
        var print = Proxy<IPosPrintService>.Create(a => a.Length == 1 && a[0] is string
            ? Task.FromResult(new PrintSettingsDto())
            : Task.FromResult<List<PosReport>?>([]));
        var six = new SIXPaymentsPosTerminalService(new KeyClientLocalizer(), Proxy<IMediator>.Create(_ => null), print, Logger);
        // The mediator proxy answers every request with a success listing only this device.
        return new PosTerminalService(null!, six, Proxy<ICommonParametersLoader>.Create(_ => null),
            Proxy<IMediator>.Create(_ => Task.FromResult(Result<IEnumerable<PosHardwareDto>>.Success([hardware]))), null!, null!, null!, []);
    }

    /// <summary>
    /// Starts an operation, then waits up to 20 seconds for the first response passed to its
    /// callback.
    /// </summary>
    private static async Task<POSTerminalResponseDto> Sale(Func<Action<POSTerminalResponseDto>, Task> begin)
    {
        var finished = new TaskCompletionSource<POSTerminalResponseDto>();
        // The start is awaited first, so an exception thrown while starting reaches the test
        // before any waiting.
        await begin(r => finished.TrySetResult(r));
        return await finished.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }
}
