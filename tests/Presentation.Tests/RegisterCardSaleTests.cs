/*
 * Runs a whole card sale through the register against a local MonriTerminal. The register starts
 * from RegisterSaleTests.StartRegister, with a card payment method and the MonriEnabled parameter
 * seeded. A terminal row pointing at the listener's port is stored, and the terminal service reads
 * it. The invoice view model then opens a draft, adds items, takes a terminal payment and
 * finishes. The stored invoice must carry one card payment and one terminal log.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Presentation.Client.Model.Register;
using TerminalStandIns;

namespace Presentation.Tests;

/// <summary>A card payment through the Monri terminal stand-in, the provider enabled by the test's own parameters.</summary>
[Collection(nameof(ProgramStartTests))]
public class RegisterCardSaleTests
{
    [Fact]
    public async Task AMonriCardPaymentIsStoredWithTheInvoice()
    {
        var terminal = new MonriTerminal(0) { CardDelayMs = 200 };
        // The terminal must be listening before its Port is written into the hardware row below.
        await terminal.StartAsync();
        // The code tables also hold the card method and the parameter that enables Monri.
        var (scope, db, _) = await RegisterSaleTests.StartRegister(certificate: false, codeTableRows: seed =>
        {
            // Type Card makes K the method the card payment is stored under, as the assertion on
            // PaymentMethod expects.
            seed.PaymentCards!.Add(new PaymentCards { Id = "K", Name = "Kartica", Type = miteRen.Common.Enumerations.PaymentMethodType.Card, PosConnectionKeywords = "VISA;MASTERCARD;MAESTRO" });
            seed.Parameter!.Add(new Parameter { Id = "p2", Name = "MonriEnabled", Value = "true" });
        });
        await using (var hardware = await db.CreateDbContextAsync())
        {
            hardware.PosHardware.Add(new PosHardware
            {
                Id = "T1", DeviceName = "Monri", DeviceType = (int)PosDeviceType.POSTerminal, DeviceInterface = (int)PosDeviceInterface.Network,
                TypeId = nameof(POSTerminal.Monri), IP = "127.0.0.1", Port = terminal.Port, Settings = """{"POSTerminalType":"Monri","TerminalId":"T1"}""",
            });
            await hardware.SaveChangesAsync();
        }
        // As the register's start does, then the payment screen's terminal payment and finish.
        await scope.ServiceProvider.GetRequiredService<IPosTerminalService>().SetPOSTerminal();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        await invoice.InitializeNewDocument(false);
        // The draft's Id is kept because the finished invoice is looked up by it.
        var draftId = invoice.Document.Id;
        await invoice.AddInvoiceItem(new ItemDto { Id = "I1", Name = "Espresso", Price = 1.5m, VATRateId = "S", Type = "B" }, quantity: 2);
        var paid = new TaskCompletionSource<RegisterInvoicePayment>();
        // The amount of 3 equals two items at 1.5. The success callback completes the task with
        // the payment, and the cancel callback cancels it.
        await invoice.InitializePosTerminalPayment(3m, p => paid.TrySetResult(p), () => paid.TrySetCanceled(), () => Task.CompletedTask);
        // The twenty-second bound stops a stuck terminal exchange from hanging the test.
        var payment = await paid.Task.WaitAsync(TimeSpan.FromSeconds(20));
        invoice.PaymentSummaryModel.AddRow(payment);

        // The payment is keyed by its method object, the shape FinishInvoiceAndPrint takes.
        Assert.True(await invoice.FinishInvoiceAndPrint(new() { [payment.PaymentMethodObj] = payment }));
        terminal.Stop();

        await using var check = await db.CreateDbContextAsync();
        var stored = await check.Invoices.Include(i => i.InvoicePayments).Include(i => i.InvoiceMonriPosTerminalLogs).SingleAsync(i => i.Id == draftId);
        var card = Assert.Single(stored.InvoicePayments);
        Assert.Equal(("K", 3m), (card.PaymentMethod, card.Amount));
        Assert.NotEmpty(card.TransactionId);
        // The log holds 300 for a payment of 3, so it keeps the amount in hundredths.
        Assert.Equal((300, "Approved"), (Assert.Single(stored.InvoiceMonriPosTerminalLogs).AuthorizedAmount, stored.InvoiceMonriPosTerminalLogs[0].Status));
    }
}
