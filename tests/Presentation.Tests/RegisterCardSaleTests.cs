using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.CodeTableMigrations;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Presentation.Client.Model.Register;
using TerminalStandIns;

namespace Presentation.Tests;

/// <summary>Issue 21: a card payment through the Monri terminal stand-in, the provider enabled by the test's own parameters.</summary>
[Collection(nameof(ProgramStartTests))]
public class RegisterCardSaleTests
{
    [Fact]
    public async Task AMonriCardPaymentIsStoredWithTheInvoice()
    {
        var terminal = new MonriTerminal(0) { CardDelayMs = 200 };
        await terminal.StartAsync();
        var (app, _) = await ProgramHost.Start.CreateWindowAsync(Directory.CreateTempSubdirectory().FullName);
        app.Services.GetRequiredService<miteRen.Logger.Interfaces.ILogger>().UnsubscribeHandlers();
        await app.Services.GetRequiredService<IPosAppContextManager>().SwitchContextTo(new PosDeviceConfigurationItemDto
        {
            CompanyID = "c" + Guid.NewGuid().ToString("N"), BusinessPremiseID = "PP1", ElectronicDeviceID = "B1",
        });
        using var scope = app.Services.CreateScope();
        // The code tables: a cashier, the VAT rate, the card method, and the parameter that enables Monri.
        var paths = scope.ServiceProvider.GetRequiredService<IPosAppDataStoragePathProvider>();
        paths.EnsureAppDataStoragePath();
        await using (var seed = new CodeTableDbContext(new DbContextOptionsBuilder<CodeTableDbContext>().UseSqlite($"Data Source={paths.GetCodeTableDbFilePath()};Pooling=false").Options))
        {
            await seed.Database.EnsureCreatedAsync();
            seed.Cashiers!.Add(new Cashier { Id = "k1", Name = "Ana", Pin = "1111", VatNumber = "87654321" });
            seed.VatItems!.Add(new VatItem { Id = "S", Name = "22 %", VatRates = [new VatItemRate { Id = "S1", VatItemId = "S", Rate = 22m }] });
            seed.PaymentCards!.Add(new PaymentCards { Id = "K", Name = "Kartica", Type = miteRen.Common.Enumerations.PaymentMethodType.Card, PosConnectionKeywords = "VISA;MASTERCARD;MAESTRO" });
            seed.Parameter!.Add(new Parameter { Id = "p1", Name = "MonriEnabled", Value = "true" });
            await seed.SaveChangesAsync();
        }
        await scope.ServiceProvider.GetRequiredService<IMainDbMigrator>().Migrate();
        var db = scope.ServiceProvider.GetRequiredService<IPosDbContextFactory>();
        await using (var hardware = await db.CreateDbContextAsync())
        {
            hardware.PosHardware.Add(new PosHardware
            {
                Id = "T1", DeviceName = "Monri", DeviceType = (int)PosDeviceType.POSTerminal, DeviceInterface = (int)PosDeviceInterface.Network,
                TypeId = nameof(POSTerminal.Monri), IP = "127.0.0.1", Port = terminal.Port, Settings = """{"POSTerminalType":"Monri","TerminalId":"T1"}""",
            });
            await hardware.SaveChangesAsync();
        }
        Assert.True(await scope.ServiceProvider.GetRequiredService<IRegisterLoginService>().ChangeCashierOnInvoice(new GetCashierQuery { Pin = "1111" }));
        // As the page's AppContextProvider (the culture manager offers the languages) and the register's start do,
        // then the payment screen's terminal payment and finish.
        scope.ServiceProvider.GetRequiredService<ICultureManager>();
        await scope.ServiceProvider.GetRequiredService<IPosTerminalService>().SetPOSTerminal();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        await invoice.InitializeNewDocument(false);
        var draftId = invoice.Document.Id;
        await invoice.AddInvoiceItem(new ItemDto { Id = "I1", Name = "Espresso", Price = 1.5m, VATRateId = "S", Type = "B" }, quantity: 2);
        var paid = new TaskCompletionSource<RegisterInvoicePayment>();
        await invoice.InitializePosTerminalPayment(3m, p => paid.TrySetResult(p), () => paid.TrySetCanceled(), () => Task.CompletedTask);
        var payment = await paid.Task.WaitAsync(TimeSpan.FromSeconds(20));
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
}
