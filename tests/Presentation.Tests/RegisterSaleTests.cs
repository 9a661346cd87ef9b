using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Email.Tests;
using FiscalStandIn;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;
using miteRen.Core.Application.Client.Features.SerialNumber.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.CodeTableMigrations;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Common.Enumerations.Report;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Presentation.Client.Model.Register;
using RemoteInvoiceQuery = miteRen.Core.Application.Client.Features.RPC.Invoices.Queries.GetInvoiceQuery;

namespace Presentation.Tests;

/// <summary>The FURS stand-in the register tests fiscalise through; the program reads its address once per process.</summary>
public sealed class FursFixture : IAsyncLifetime
{
    public List<string> Answers { get; } = [];
    private readonly FursServer furs = new();

    public async Task InitializeAsync()
    {
        // The company has one of FURS's test tax numbers, so the program talks to it as to FURS's test
        // service (its server certificate is not checked: nothing is added to the trust store).
        furs.Log = Answers.Add;
        await furs.StartAsync();
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"), JsonSerializer.Serialize(new { FURSUrl = furs.BaseAddress }));
    }

    public Task DisposeAsync() => furs.DisposeAsync().AsTask();

    /// <summary>Stops the stand-in, so a send is refused, until the returned task's restart on the same port.</summary>
    public async Task<Func<Task>> Stop() { var port = furs.Port; await furs.Stop(); return () => furs.StartAsync(port); }
}

/// <summary>A Slovenian cash sale through the register's finish path, fiscalised by the FURS stand-in.</summary>
[Collection(nameof(ProgramStartTests))]
public class RegisterSaleTests(FursFixture furs) : IClassFixture<FursFixture>
{
    [Fact]
    public async Task ACashSaleIsIssuedFiscalisedAndStoredWithTheStandInsEorAndZoi()
    {
        var (scope, db, cert) = await StartRegister();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        var draftId = await Sell(invoice);

        await using var check = await db.CreateDbContextAsync();
        var stored = await check.Invoices.Include(i => i.InvoiceItems).Include(i => i.InvoicePayments).SingleAsync(i => i.Id == draftId);
        Assert.Equal(DocumentStatus.Completed, stored.DocumentStatus);
        Assert.Equal(2, stored.InvoiceItems.Count);
        Assert.Equal(5m, stored.TotalPayment);
        Assert.Equal(5m, Assert.Single(stored.InvoicePayments).Amount);
        Assert.Equal($"invoice: EOR {stored.EOR}", Assert.Single(furs.Answers));
        // The ZOI: MD5 of the company's signature over tax number, issue time, number, premise, device, amount.
        var signed = cert.GetRSAPrivateKey()!.SignData(System.Text.Encoding.UTF8.GetBytes(
            $"10546723{stored.IssueDateTime:dd.MM.yyyy HH:mm:ss}{stored.InvoiceNumber}PP1B15.00"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        Assert.Equal(Convert.ToHexStringLower(MD5.HashData(signed)), stored.ZOI);
    }

    /// <summary>A send after a refused one (the stand-in stopped) succeeds and leaves no error on the
    /// register's FURS service, which the FURS log copies into each row.</summary>
    [Fact]
    public async Task ASuccessfulSendAfterARefusedOneLeavesNoError()
    {
        var (scope, _, _) = await StartRegister();
        var fursService = scope.ServiceProvider.GetRequiredService<IFURSService>();
        var restart = await furs.Stop();
        await Sell(ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider));
        Assert.NotEmpty(fursService.Message);
        await restart();

        await Sell(ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider));

        Assert.StartsWith("invoice: EOR", furs.Answers.Last());
        Assert.Equal(("", ""), (fursService.ErrorCode, fursService.Message));
    }

    /// <summary>The issued-invoices screen's preview of a sale is in the state its tabs show in, and lists its lines.</summary>
    [Fact]
    public async Task AnIssuedInvoiceOpensInThePreviewWithItsLines()
    {
        var (scope, _, _) = await StartRegister();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        var id = await Sell(invoice);
        var issued = await invoice.InvoiceService.GetInvoice(new GetInvoiceQuery { Id = id });

        var preview = invoice.GetPreviewViewModel();
        await preview.ChangeInvoice(issued);

        Assert.Equal(RegisterInvoiceState.ReadyToEditInvoice, RegisterStateViewModel.RegisterState);
        Assert.Equal(["Espresso", "Croissant"], preview.GetDocumentItems().Select(i => i.Name).Order().Reverse());
    }

    /// <summary>Cash takes the invoice to the payment screen, whose item grid lists its lines with their values.</summary>
    [Fact]
    public async Task ThePaymentScreenListsTheInvoicesLines()
    {
        var (scope, _, _) = await StartRegister();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        await invoice.InitializeNewDocument(false);
        await invoice.AddInvoiceItem(new ItemDto { Id = "I1", Name = "Espresso", Price = 1.5m, VATRateId = "S", Type = "B" }, quantity: 2);
        await invoice.AddInvoiceItem(new ItemDto { Id = "I2", Name = "Croissant", Price = 2m, VATRateId = "S", Type = "B" });

        await invoice.FinishInvoice(PaymentMethod.Cash);

        Assert.Contains(RegisterStateViewModel.RegisterState, new[] { RegisterInvoiceState.PaymentOptions, RegisterInvoiceState.Payment });
        Assert.Equal([("Espresso", 3m), ("Croissant", 2m)], invoice.GetDocumentItems().Select(i => (i.Name, i.Value ?? 0)));
    }

    /// <summary>Discarding a draft from the drafts list other than the invoice shown leaves the shown invoice as it is.</summary>
    [Fact]
    public async Task DiscardingAnotherDraftKeepsTheShownInvoice()
    {
        var (scope, _, _) = await StartRegister(certificate: false);
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        await invoice.InitializeNewDocument(false);
        var other = invoice.Document.Id;
        await invoice.AddInvoiceItem(new ItemDto { Id = "I1", Name = "Espresso", Price = 1.5m, VATRateId = "S", Type = "B" });
        await invoice.InitializeNewDocument(false);
        await invoice.AddInvoiceItem(new ItemDto { Id = "I2", Name = "Croissant", Price = 2m, VATRateId = "S", Type = "B" });
        var shown = invoice.Document.Id;

        Assert.True(await invoice.DiscardDraftDocument(other));

        Assert.Equal((shown, "Croissant"), (invoice.Document.Id, Assert.Single(invoice.Document.Items).Name));
    }

    /// <summary>A full void through the register stores the storno with the returned payment and the
    /// cashier's reason (only its own change, not the original's earlier payment change), and the original reads voided.</summary>
    [Fact]
    public async Task AVoidStoresTheStornoWithItsPaymentAndReason_AndTheOriginalReadsVoided()
    {
        var (scope, db, _) = await StartRegister();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        var id = await Sell(invoice);
        // Its payment was changed before (Payments tab, Save): the storno does not take that change over.
        Assert.True(await invoice.InvoiceService.UpdateInvoicePayments(await invoice.InvoiceService.GetInvoice(new GetInvoiceQuery { Id = id }),
            new IssuedInvoiceChangeModel { Name = "Ana", Reason = "Paid later", Tag = "O" }));
        // The cashier gives the reason in the change-reason dialog and confirms.
        scope.ServiceProvider.GetRequiredService<ISDialogService>().OnDialogInstanceAdded += dialog => dialog.Dismiss(SDialogResult.Ok(
            new IssuedInvoiceChangeModel { Name = "Ana", Reason = "Wrong table", Tag = "S" }, new SDialogButton { ButtonId = SDialogButtonId.btnConfirm }));

        await invoice.ExecuteVoidInvoice(id, null!, null!, _ => { }, () => { }, () => { }, () => { });

        await using var check = await db.CreateDbContextAsync();
        var storno = await check.Invoices.Include(i => i.InvoicePayments).Include(i => i.InvoicePaymentChanges)
            .SingleAsync(i => i.RefInvoiceNumber == "1" && i.DocumentStatus == DocumentStatus.Completed);
        Assert.Equal(-5m, Assert.Single(storno.InvoicePayments).Amount);
        Assert.Equal("Wrong table", Assert.Single(storno.InvoicePaymentChanges).Reason);
        Assert.Equal(InvoiceVoidStatus.Voided, (await check.Invoices.SingleAsync(i => i.Id == id)).VoidStatus);
    }

    /// <summary>"here" on the finished panel (the ready-to-edit state's OnVoidInvoiceClicked: a new document, the
    /// finished invoice queried, the panel cleared, New) opens the issued invoices, the screen that lists the queried invoice
    /// and ticks its lines for the void, not an empty invoice.</summary>
    [Fact]
    public async Task TheFinishedPanelsVoidOpensTheIssuedInvoicesWithTheFinishedInvoice()
    {
        var (scope, _, _) = await StartRegister();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        var id = await Sell(invoice);

        Task initializeTask = invoice.InitializeNewDocument();
        invoice.SetInvoiceToQuery(invoice.LastFinishedDocument);
        await invoice.ClearLastPrintedInvoice();
        await initializeTask;
        await invoice.GoToState(RegisterInvoiceState.New, parameters: new Dictionary<string, object> { ["SelectAllInvoiceItems"] = true });

        Assert.Equal(RegisterInvoiceState.IssuedInvoices, RegisterStateViewModel.RegisterState);
        Assert.Equal(id, Assert.Single((await invoice.GetInvoicesPaged("", 20, 0, invoice.InvoiceToQuery)).InvoicesEnumerable!).Id);
    }

    /// <summary>A partial void (Prepare on one selected line) is stored with its line negated under a new id,
    /// and issued with the reference to the original.</summary>
    [Fact]
    public async Task APartialVoidIsIssuedWithItsLineNegatedAndTheReference()
    {
        var (scope, db, _) = await StartRegister();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        var id = await Sell(invoice);
        var espresso = (await invoice.InvoiceService.GetInvoice(new GetInvoiceQuery { Id = id })).Items.Single(i => i.Name == "Espresso");

        Assert.True(await invoice.InitializeVoidInvoice(id, [espresso.Id], null));
        var cash = new PaymentMethodDto { Id = "G", Name = "Cash", IsCash = true };
        var payment = new RegisterInvoicePayment { Id = "pay2", InvoiceId = invoice.Document.Id, PaymentMethod = cash.Id, PaymentMethodObj = cash, Amount = -3m };
        invoice.PaymentSummaryModel.AddRow(payment);
        Assert.True(await invoice.FinishInvoiceAndPrint(new() { [cash] = payment }));

        await using var check = await db.CreateDbContextAsync();
        var storno = await check.Invoices.Include(i => i.InvoiceItems).SingleAsync(i => i.RefInvoiceNumber == "1");
        Assert.Equal((DocumentStatus.Completed, -3m), (storno.DocumentStatus, storno.TotalPayment));
        Assert.Equal(-2m, Assert.Single(storno.InvoiceItems).Quantity);
        Assert.Equal($"invoice: EOR {storno.EOR}", furs.Answers.Last());
    }

    /// <summary>A voucher on the invoice is sold at the back end once the finish has issued the invoice.</summary>
    [Fact]
    public async Task AVoucherOnAFinishedInvoiceIsSoldAtTheBackEnd()
    {
        await using var backEnd = await ServedBackEnd.StartWith("voucher-test", []);
        var (scope, _, _) = await StartRegister($"https://localhost:{backEnd.Port}");
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        await invoice.InitializeNewDocument(false);
        await invoice.AddInvoiceItem(new ItemDto { Id = "V50", Name = "Bon", Price = 50m, VATRateId = "S", Type = "B", VoucherType = VoucherType.SinglePurpose, SerialNumber = "B-0001" });
        var cash = new PaymentMethodDto { Id = "G", Name = "Cash", IsCash = true };
        var payment = new RegisterInvoicePayment { Id = "pay1", InvoiceId = invoice.Document.Id, PaymentMethod = cash.Id, PaymentMethodObj = cash, Amount = 50m };
        invoice.PaymentSummaryModel.AddRow(payment);
        Assert.True(await invoice.FinishInvoiceAndPrint(new() { [cash] = payment }));

        // The sale goes out without being awaited; the seed's voucher V50 B-0001 reads sold within a few seconds.
        VoucherDto? voucher = null;
        for (var i = 0; i < 50 && voucher?.SaleDateTime == null; i++, await Task.Delay(200))
            voucher = (await scope.ServiceProvider.GetRequiredService<IMediator>().Send(new GetVoucherSerialQuery { ItemCode = "V50", Serial = "B-0001" })).Data;
        Assert.NotNull(voucher?.SaleDateTime);
    }

    /// <summary>In the default compound mode (CompoundItemMode unset) a compound item's line, the finish panel,
    /// the stored and fiscalised invoice and the preview give one amount, the compound's own price.</summary>
    [Fact]
    public async Task ACompoundLineGivesOneAmountFromTheSaleToThePreview()
    {
        var (scope, db, cert) = await StartRegister();
        // The seed's compound item: Meni 3001 (20,00) of Kava ×2 and Vino ×1, priced by the company's regular price list.
        var paths = scope.ServiceProvider.GetRequiredService<IPosAppDataStoragePathProvider>();
        await using (var seed = new CodeTableDbContext(new DbContextOptionsBuilder<CodeTableDbContext>().UseSqlite($"Data Source={paths.GetCodeTableDbFilePath()};Pooling=false").Options))
        {
            seed.Items!.AddRange(new Item { Id = "1001", Type = "A", Name = "Kava", MeasurementUnit = "kos", VATRateId = "S", Price = 1.8m },
                new Item { Id = "1003", Type = "A", Name = "Vino", MeasurementUnit = "kos", VATRateId = "S", Price = 25m },
                new Item { Id = "3001", Type = "N", Name = "Meni", MeasurementUnit = "kos", VATRateId = "S", Price = 20m, CompoundAmount = 1m });
            seed.ComponentItems!.AddRange(new ComponentItem { CompoundId = "3001", ComponentId = "1001", Amount = 2m },
                new ComponentItem { CompoundId = "3001", ComponentId = "1003", Amount = 1m });
            seed.PriceList!.Add(new PriceList { Id = "MPC", Name = "MPC" });
            seed.PriceListItem!.AddRange(new PriceListItem { Id = "MPC-1001", PriceListId = "MPC", ItemCode = "1001", SellingPrice = 1.8m },
                new PriceListItem { Id = "MPC-1003", PriceListId = "MPC", ItemCode = "1003", SellingPrice = 25m },
                new PriceListItem { Id = "MPC-3001", PriceListId = "MPC", ItemCode = "3001", SellingPrice = 20m });
            seed.Parameter!.Add(new Parameter { Id = "p2", Name = "CompanyInfoDto", CompanyId = scope.ServiceProvider.GetRequiredService<IPosAppContext>().CurrentPosDevice!.CompanyID,
                Value = JsonSerializer.Serialize(new CompanyInfoDto { VATNumber = "10546723", RegularPriceList = "MPC" }) });
            await seed.SaveChangesAsync();
        }
        // As the register's start loads the price lists; then the tile, and Cash, which waits for the recalculation.
        await scope.ServiceProvider.GetRequiredService<IPricelistService>().ReloadData();
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        await invoice.InitializeNewDocument(false);
        var draftId = invoice.Document.Id;
        await invoice.AddInvoiceItem(new ItemDto { Id = "3001", Name = "Meni", MeasurementUnit = "kos", Price = 20m, VATRateId = "S", Type = "N", CompoundAmount = 1m });
        await invoice.WaitForRecalculationBeforePaymentState();
        Assert.Equal((20m, 20m), (Assert.Single(invoice.Document.Items).Value, invoice.GetInvoiceSummary()));

        var cash = new PaymentMethodDto { Id = "G", Name = "Cash", IsCash = true };
        var payment = new RegisterInvoicePayment { Id = "pay1", InvoiceId = draftId, PaymentMethod = cash.Id, PaymentMethodObj = cash, Amount = 30m };
        invoice.PaymentSummaryModel.AddRow(payment);
        Assert.True(await invoice.FinishInvoiceAndPrint(new() { [cash] = payment }));
        Assert.Equal((20m, 10m), (invoice.LastFinishedDocument!.TotalPayment, invoice.LastFinishedDocument.ReturnAmount));

        await using var check = await db.CreateDbContextAsync();
        var stored = await check.Invoices.Include(i => i.InvoiceItems).SingleAsync(i => i.Id == draftId);
        Assert.Equal((20m, 20m), (stored.TotalPayment, stored.InvoiceItems.Single(i => i.Name == "Meni").Value));
        var signed = cert.GetRSAPrivateKey()!.SignData(System.Text.Encoding.UTF8.GetBytes(
            $"10546723{stored.IssueDateTime:dd.MM.yyyy HH:mm:ss}{stored.InvoiceNumber}PP1B120.00"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        Assert.Equal(Convert.ToHexStringLower(MD5.HashData(signed)), stored.ZOI);

        var preview = invoice.GetPreviewViewModel();
        await preview.ChangeInvoice(await invoice.InvoiceService.GetInvoice(new GetInvoiceQuery { Id = draftId }));
        Assert.Equal((20m, 20m), (preview.Document.TotalPayment, preview.GetDocumentItems().Single(i => i.Name == "Meni").Value));
    }

    /// <summary>The invoice sync reaches the back end the device registered at, with the device's key (the
    /// stand-in refuses invoice calls without one), and the back end then holds the invoice.</summary>
    [Fact]
    public async Task AnIssuedInvoiceIsSyncedToTheRegisteredBackEndWithTheDevicesKey()
    {
        await using var backEnd = await ServedBackEnd.StartWith("invoice-sync-test", []);
        var (scope, db, _) = await StartRegister($"https://localhost:{backEnd.Port}");
        var id = await Sell(ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider));

        var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
        Assert.True((await mediator.Send(new SynchronizationInvoiceTriggerCommand())).Succeeded);

        await using var check = await db.CreateDbContextAsync();
        var stored = await check.Invoices.SingleAsync(i => i.Id == id);
        Assert.Equal(SynchronizationStatus.Synchronized, stored.SynchronizationStatus);
        var remote = await mediator.Send(new RemoteInvoiceQuery
        {
            Year = stored.Year ?? 0, BusinessPremiseId = stored.BusinessPremiseId, ElectronicDeviceId = stored.ElectronicDeviceId,
            InternalInvoiceNumber = stored.InternalInvoiceNumber,
        });
        Assert.Equal(id, remote.Data?.Id);
    }

    /// <summary>An issued invoice's copy on an A4 printer is laid out with the A4 invoice report of the code
    /// tables the back end brings (the seed's) and spooled as an A4 PDF with its lines and EOR.</summary>
    [Fact]
    public async Task AnInvoiceCopyOnAnA4PrinterIsSpooledAsAnA4Pdf()
    {
        await using var backEnd = await ServedBackEnd.StartWith("a4-test", []);
        var (scope, db, _) = await StartRegister($"https://localhost:{backEnd.Port}");
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        var id = await Sell(invoice);
        var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
        Assert.True((await mediator.Send(new SyncCodeTableCommand(Guid.NewGuid().ToString()))).Succeeded);

        var page = await PrintOnA4(scope, invoice, id);
        Assert.Equal(UglyToad.PdfPig.Content.PageSize.A4, page.Size);
        Assert.Contains("Espresso", page.Text);
        await using var check = await db.CreateDbContextAsync();
        Assert.Contains((await check.Invoices.SingleAsync(i => i.Id == id)).EOR!, page.Text);
    }

    /// <summary>An invoice sold by a cashier of the back end's code tables (the seed's, PIN 1111), on A4 in
    /// its report's language (Slovenian), holds its title with the invoice's number and the cashier.</summary>
    [Fact]
    public async Task AnInvoicesA4PdfHoldsItsTitleWithTheNumberAndTheCashier()
    {
        await using var backEnd = await ServedBackEnd.StartWith("a4-title-test", []);
        var (scope, db, _) = await StartRegister($"https://localhost:{backEnd.Port}");
        Assert.True((await scope.ServiceProvider.GetRequiredService<IMediator>().Send(new SyncCodeTableCommand(Guid.NewGuid().ToString()))).Succeeded);
        var login = new GetCashierQuery();
        login.SetPinComputeHash("1111");
        Assert.True(await scope.ServiceProvider.GetRequiredService<IRegisterLoginService>().ChangeCashierOnInvoice(login));
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(scope.ServiceProvider);
        var id = await Sell(invoice);

        var page = await PrintOnA4(scope, invoice, id);
        await using var check = await db.CreateDbContextAsync();
        var stored = await check.Invoices.SingleAsync(i => i.Id == id);
        Assert.Contains($"Račun {stored.BusinessPremiseId}-{stored.ElectronicDeviceId}-{stored.InvoiceNumber}", page.Text);
        Assert.Contains("Blagajnik: Blagajnik Ena", page.Text);
    }

    /// <summary>The invoice printed through the program's print service on an A4 printer added as the printer dialog
    /// adds it (the report engine's driver); the spooled PDF's first page.</summary>
    private static async Task<UglyToad.PdfPig.Content.Page> PrintOnA4(IServiceScope scope, RegisterInvoiceViewModel invoice, string id)
    {
        Assert.True((await scope.ServiceProvider.GetRequiredService<IMediator>().Send(new AddPosHardwareCommand { HardwareToAdd = new PosHardwareDto
        {
            Id = "a4", DeviceName = "A4", DeviceType = PosDeviceType.Printer, DeviceInterface = PosDeviceInterface.Network, PrinterDriverId = miteRen.Device.Common.PrinterDriver.WINDOWS,
            Settings = JsonSerializer.Serialize(new PosHardwarePrinterSettings { PrintType = PaperType.A4 }),
        } })).Data);
        var spool = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("PRINT_SPOOL_DIR", spool);
        try
        {
            var printed = new TaskCompletionSource<bool>();
            await scope.ServiceProvider.GetRequiredService<IPosPrintService>().PrintInvoice(await invoice.InvoiceService.GetInvoice(new GetInvoiceQuery { Id = id }),
                () => Task.FromResult(printed.TrySetResult(true)), () => Task.FromResult(printed.TrySetResult(false)), printerId: "a4", waitForPrint: true);
            Assert.True(await printed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PRINT_SPOOL_DIR", null);
        }

        using var pdf = UglyToad.PdfPig.PdfDocument.Open(Directory.GetFiles(spool, "*.pdf").Single());
        return pdf.GetPage(1);
    }

    /// <summary>The serial numbers the sale screen offers for an item come from the back end through the program's
    /// SerialNumberService.</summary>
    [Fact]
    public async Task AnItemsSerialNumbersComeFromTheBackEnd()
    {
        await using var backEnd = await ServedBackEnd.StartWith("serial-test", []);
        var (scope, _, _) = await StartRegister($"https://localhost:{backEnd.Port}");

        var serials = await scope.ServiceProvider.GetRequiredService<ISerialNumberService>().GetSerialNumbers(new GetSerialNumbersQuery { ItemCode = "1002" }, default);

        Assert.Equal(["SN-0001", "SN-0002"], serials.Select(s => s.Value));
    }

    /// <summary>The payment rows of one method merge into one payment, a row without an amount counting as 0
    /// (the sum was lost).</summary>
    [Fact]
    public void PaymentRowsOfOneMethodMergeWithARowWithoutAmountAsZero()
    {
        var cash = new PaymentMethodDto { Id = "G", Name = "Cash", IsCash = true };
        RegisterInvoicePayment[] rows = [new() { Id = "p1", PaymentMethod = "G", PaymentMethodObj = cash, Amount = 5m }, new() { Id = "p2", PaymentMethod = "G", PaymentMethodObj = cash }];
        var summary = new RegisterInvoiceSummaryViewModel();
        summary.SetRows(rows);

        Assert.Equal(5m, Assert.Single(new RegisterPaymentMethodsViewModel { Rows = [.. rows] }.CreatePaymentsDictionary()).Value.Amount);
        Assert.Equal(5m, Assert.Single(summary.CreatePaymentsDictionary()).Value.Amount);
    }

    /// <summary>The program as the register runs it: the company's certificate (short serial: FURS carries it as a
    /// long) as the register's setup leaves it, a device, the code tables the back end's download brings (a cashier
    /// with a tax number, the VAT rate, the company), the migrated database and the cashier signed in. With a back
    /// end, the device is the seed's DEMO-1 (company C1, from a fresh folder), registered there. Without the
    /// certificate the device has no tax number and the code tables no company (nothing is fiscalised); codeTableRows
    /// adds rows of the test's own.</summary>
    internal static async Task<(IServiceScope, IPosDbContextFactory, X509Certificate2)> StartRegister(string? backEnd = null,
        bool certificate = true, Action<CodeTableDbContext>? codeTableRows = null)
    {
        var (app, _) = await ProgramHost.Start.CreateWindowAsync(Directory.CreateTempSubdirectory().FullName);
        app.Services.GetRequiredService<miteRen.Logger.Interfaces.ILogger>().UnsubscribeHandlers();
        var cert = CompanyCertificate();
        if (certificate)
            app.Services.GetRequiredService<ICertificateCacheService>().SetCertificate(cert, cert.SerialNumber, false);
        if (backEnd != null)
            Assert.True((await app.Services.GetRequiredService<IMediator>().Send(new RegisterDeviceCommand
                { Url = backEnd, ServerID = "DEMO-1", ClientID = await app.Services.GetRequiredService<IPosAppContext>().GetClientId() })).Succeeded);
        await app.Services.GetRequiredService<IPosAppContextManager>().SwitchContextTo(new PosDeviceConfigurationItemDto
        {
            CompanyID = backEnd == null ? "c" + Guid.NewGuid().ToString("N") : "C1", BusinessPremiseID = "PP1", ElectronicDeviceID = backEnd == null ? "B1" : "BLG1",
            VATNumber = certificate ? "10546723" : null, CertificateAliasID = certificate ? cert.SerialNumber : null, Url = backEnd,
        });
        var scope = app.Services.CreateScope();
        var paths = scope.ServiceProvider.GetRequiredService<IPosAppDataStoragePathProvider>();
        if (backEnd != null && Directory.Exists(Path.GetDirectoryName(paths.GetCodeTableDbFilePath())))
            Directory.Delete(Path.GetDirectoryName(paths.GetCodeTableDbFilePath())!, true);
        paths.EnsureAppDataStoragePath();
        var codeTables = new DbContextOptionsBuilder<CodeTableDbContext>().UseSqlite($"Data Source={paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var seed = new CodeTableDbContext(codeTables))
        {
            await seed.Database.EnsureCreatedAsync();
            seed.Cashiers!.Add(new Cashier { Id = "k1", Name = "Ana", Pin = "1111", VatNumber = "87654321" });
            seed.VatItems!.Add(new VatItem { Id = "S", Name = "22 %", VatRates = [new VatItemRate { Id = "S1", VatItemId = "S", Rate = 22m }] });
            seed.PaymentCards!.Add(new PaymentCards { Id = "G", Name = "Cash", PaymentCardID = "G", IsCash = true });
            if (certificate)
                seed.Parameter!.Add(new Parameter { Id = "p1", Name = "CompanyInfoDto", Value = JsonSerializer.Serialize(new CompanyInfoDto { VATNumber = "10546723" }) });
            codeTableRows?.Invoke(seed);
            await seed.SaveChangesAsync();
        }
        await scope.ServiceProvider.GetRequiredService<IMainDbMigrator>().Migrate();
        // As the page's app context: the culture manager makes the sl-SI number and date formats the default of the
        // threads started later.
        scope.ServiceProvider.GetRequiredService<ICultureManager>();
        Assert.True(await scope.ServiceProvider.GetRequiredService<IRegisterLoginService>().ChangeCashierOnInvoice(new GetCashierQuery { Pin = "1111" }));
        return (scope, scope.ServiceProvider.GetRequiredService<IPosDbContextFactory>(), cert);
    }

    /// <summary>The register's invoice: a new draft, two items, a cash payment, then the finish the payment screen calls.</summary>
    private async Task<string> Sell(RegisterInvoiceViewModel invoice)
    {
        furs.Answers.Clear();
        await invoice.InitializeNewDocument(false);
        var draftId = invoice.Document.Id;
        await invoice.AddInvoiceItem(new ItemDto { Id = "I1", Name = "Espresso", Price = 1.5m, VATRateId = "S", Type = "B" }, quantity: 2);
        await invoice.AddInvoiceItem(new ItemDto { Id = "I2", Name = "Croissant", Price = 2m, VATRateId = "S", Type = "B" });
        var cash = new PaymentMethodDto { Id = "G", Name = "Cash", IsCash = true };
        var payment = new RegisterInvoicePayment { Id = "pay1", InvoiceId = draftId, PaymentMethod = cash.Id, PaymentMethodObj = cash, Amount = 5m };
        invoice.PaymentSummaryModel.AddRow(payment);
        Assert.True(await invoice.FinishInvoiceAndPrint(new() { [cash] = payment }));
        return draftId;
    }

    private static X509Certificate2 CompanyCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=Test, OU=10546723, O=Test d.o.o., C=SI", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var cert = request.Create(request.SubjectName, X509SignatureGenerator.CreateForRSA(key, RSASignaturePadding.Pkcs1),
            DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), [0x5A, 0x3C, 0x91]);
        using var withKey = cert.CopyWithPrivateKey(key);
        return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12, ""), "", X509KeyStorageFlags.Exportable);
    }
}
