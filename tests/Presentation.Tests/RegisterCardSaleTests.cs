using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Presentation.Client.Model.Register;
using TerminalStandIns;

namespace Presentation.Tests;

/// <summary>A card payment through the Monri, Bankart and SIX terminal stand-ins, the provider enabled by the test's own parameters.</summary>
[Collection(nameof(ProgramStartTests))]
public class RegisterCardSaleTests
{
    [Fact]
    public async Task AMonriCardPaymentIsStoredWithTheInvoice()
    {
        var terminal = new MonriTerminal(0) { CardDelayMs = 200 };
        await terminal.StartAsync();
        var (db, invoice, draftId, payment) = await PayThroughTerminal(POSTerminal.Monri, terminal.Port);
        invoice.PaymentSummaryModel.AddRow(payment);

        Assert.True(await invoice.FinishInvoiceAndPrint(new() { [payment.PaymentMethodObj] = payment }));
        terminal.Stop();

        await using var check = await db.CreateDbContextAsync();
        var stored = await check.Invoices.Include(i => i.InvoicePayments).Include(i => i.InvoiceMonriPosTerminalLogs).SingleAsync(i => i.Id == draftId);
        var card = Assert.Single(stored.InvoicePayments);
        Assert.Equal(("K", 3m), (card.PaymentMethod, card.Amount));
        Assert.NotEmpty(card.TransactionId);
        Assert.Equal((300, "Approved"), (Assert.Single(stored.InvoiceMonriPosTerminalLogs).AuthorizedAmount, stored.InvoiceMonriPosTerminalLogs[0].Status));
    }

    [Fact]
    public async Task TheBankartTerminalsLogKeepsItsAnswerOnceLaterMessagesAreSaved()
    {
        var terminal = new BankartTerminal(0) { CardDelayMs = 2000 };
        await terminal.StartAsync();
        var (db, invoice, draftId, payment) = await PayThroughTerminal(POSTerminal.Bankart, terminal.Port);
        var registersLog = Assert.Single(invoice.Document.PosTerminalLogs).Id;

        // The register's "Processing" after the answer reaches the terminal service's log with a later batch.
        var responses = string.Empty;
        for (var i = 0; i < 100 && !responses.Contains("Processing"); i++)
        {
            await Task.Delay(100);
            await using var check = await db.CreateDbContextAsync();
            responses = (await check.InvoicePosTerminalLogs.SingleOrDefaultAsync(l => l.InvoiceId == draftId && l.Id != registersLog))?.PosResponse ?? string.Empty;
        }
        terminal.Stop();

        Assert.Contains("Processing", responses);
        Assert.Contains(payment.TransactionId, responses);
    }

    [Fact]
    public async Task ABankartCardPaymentIsStoredWithTheRegistersTerminalLog()
    {
        // The card comes after the half second in which the service reads the reply to its request.
        var terminal = new BankartTerminal(0) { CardDelayMs = 2000 };
        await terminal.StartAsync();
        var (db, invoice, draftId, payment) = await PayThroughTerminal(POSTerminal.Bankart, terminal.Port);
        // The register's log of the answer goes on the document, beside the log the terminal service keeps.
        var log = Assert.Single(invoice.Document.PosTerminalLogs);
        Assert.Equal((payment.TransactionId, 3m, "PLACILO"), (log.TransactionId, log.Amount, log.PaymentVoid));
        invoice.PaymentSummaryModel.AddRow(payment);

        Assert.True(await invoice.FinishInvoiceAndPrint(new() { [payment.PaymentMethodObj] = payment }));
        terminal.Stop();

        await using var check = await db.CreateDbContextAsync();
        var stored = await check.Invoices.Include(i => i.InvoicePayments).Include(i => i.InvoiceBankartPosTerminalLogs).SingleAsync(i => i.Id == draftId);
        Assert.Equal(("K", 3m), (Assert.Single(stored.InvoicePayments).PaymentMethod, stored.InvoicePayments[0].Amount));
        Assert.Contains(stored.InvoiceBankartPosTerminalLogs, l => l.Id == log.Id);
    }

    /// <summary>A SIX payment the terminal approved reaches the payment screen, locked, when the register's log of it
    /// cannot be stored (its table is gone); the failure is shown in a message box.</summary>
    [Fact]
    public async Task AnApprovedSixPaymentIsHandedOverWhenItsLogIsNotStored()
    {
        var (_, invoice, _, payment) = await PayThroughTerminal(POSTerminal.SIXPayments, 0, async scope =>
        {
            scope.ServiceProvider.GetRequiredService<ISDialogService>().OnDialogInstanceAdded += dialog => dialog.Dismiss(SDialogResult.Ok(true, new SDialogButton { ButtonId = SDialogButtonId.btnYes }));
            await using var db = await scope.ServiceProvider.GetRequiredService<IPosDbContextFactory>().CreateDbContextAsync();
            await db.Database.ExecuteSqlRawAsync("DROP TABLE InvoiceSIXpaymentsPosTerminalLogs");
        });

        Assert.Equal((3m, true), (payment.Amount, invoice.InvoicePaymentLocked));
    }

    /// <summary>
    /// A register whose code tables hold the card method and the parameter that enables the provider, with the
    /// provider's terminal at the port; as the register's start does, then the payment screen's terminal payment of 3
    /// (after the test's own beforePayment).
    /// </summary>
    private static async Task<(IPosDbContextFactory, RegisterInvoiceViewModel, string, RegisterInvoicePayment)> PayThroughTerminal(POSTerminal provider, int port,
        Func<IServiceScope, Task>? beforePayment = null)
    {
        var (scope, db, _) = await RegisterSaleTests.StartRegister(certificate: false, codeTableRows: seed =>
        {
            seed.PaymentCards!.Add(new PaymentCards { Id = "K", Name = "Kartica", Type = miteRen.Common.Enumerations.PaymentMethodType.Card, PosConnectionKeywords = "VISA;MASTERCARD;MAESTRO" });
            seed.Parameter!.Add(new Parameter { Id = "p2", Name = $"{provider}Enabled", Value = "true" });
        });
        await using (var hardware = await db.CreateDbContextAsync())
        {
            hardware.PosHardware.Add(new PosHardware
            {
                Id = "T1", DeviceName = provider.ToString(), DeviceType = (int)PosDeviceType.POSTerminal, DeviceInterface = (int)PosDeviceInterface.Network,
                TypeId = provider.ToString(), IP = "127.0.0.1", Port = port, Settings = $$"""{"POSTerminalType":"{{provider}}","TerminalId":"T1"}""",
            });
            await hardware.SaveChangesAsync();
        }
        await scope.ServiceProvider.GetRequiredService<IPosTerminalService>().SetPOSTerminal();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        await invoice.InitializeNewDocument(false);
        var draftId = invoice.Document.Id;
        await invoice.AddInvoiceItem(new ItemDto { Id = "I1", Name = "Espresso", Price = 1.5m, VATRateId = "S", Type = "B" }, quantity: 2);
        await (beforePayment?.Invoke(scope) ?? Task.CompletedTask);
        var paid = new TaskCompletionSource<RegisterInvoicePayment>();
        await invoice.InitializePosTerminalPayment(3m, p => paid.TrySetResult(p), () => paid.TrySetCanceled(), () => Task.CompletedTask);
        return (db, invoice, draftId, await paid.Task.WaitAsync(TimeSpan.FromSeconds(20)));
    }
}
