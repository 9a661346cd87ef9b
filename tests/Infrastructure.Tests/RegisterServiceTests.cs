/*
 * Tests RegisterService against real SQLite main and code-table databases in a temporary folder.
 * NewService seeds register R1 (code K1) with an opening balance of 100, and one cash invoice of
 * 50 dated now. The back end and the parameters loader are DispatchProxy classes built on Empty.
 * Each one overrides Invoke for the calls it answers and passes the rest down the chain Offline,
 * Online, Numbering, UnconfirmedOnce. The tests check the register balance, booking of the day's
 * cash after a register sync, numbering of booked invoices with a resend when the first send goes
 * unconfirmed, and the closing report's sums by VAT and payment.
 */
using System.Reflection;
using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.CodeTableMigrations;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.Register.Queries;
using miteRen.Core.Application.Client.Features.RPC.RegisterEntries.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Entities.Invoice;
using miteRen.Device.Common.Interfaces;
using miteRen.Infrastructure.Client.Mapping;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

public class RegisterServiceTests
{
    /// <summary>The parameters loader with register R1 (code K1); everything else empty.</summary>
    public class Loader : Empty
    {
        /// <summary>
        /// DispatchProxy sends property getters through Invoke as well, so the Register getter is
        /// matched by its accessor name get_Register.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod!.Name == "get_Register"
                ? new RegisterInfoDto { RegisterId = "R1", RegisterCode = "K1" }
                : base.Invoke(targetMethod, args);
    }

    /// <summary>The mediator with the back end out of reach: every request answers an empty, unsucceeded result.</summary>
    public class Offline : Empty
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            // For a Task<T> return type inner is T; for a method that is not generic it is null
            // and the call falls back to Empty.
            var inner = targetMethod!.ReturnType.GetGenericArguments().FirstOrDefault();
            // If T has a parameterless constructor, the answer is a completed task holding a new
            // T. Task.FromResult is closed over T by reflection first. For example,
            // Task<Result<X>> gets a freshly constructed Result<X>.
            return inner?.GetConstructor(Type.EmptyTypes) is null
                ? base.Invoke(targetMethod, args)
                : typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(inner).Invoke(null, [Activator.CreateInstance(inner)]);
        }
    }

    /// <summary>The back end answers the device's register, R1 (code K1); everything else as offline.</summary>
    public class Online : Offline
    {
        /// <summary>
        /// The match is on the request object, which arrives as the first argument, rather than on
        /// the method that was called.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => args![0] is GetRegisterInfoQuery
            ? Result<RegisterInfoDto?>.SuccessAsync(new RegisterInfoDto { RegisterId = "R1", RegisterCode = "K1" })
            : base.Invoke(targetMethod, args);
    }

    /// <summary>The back end numbers the register entries it is sent (1, 2, …), as the back end does, and takes the
    /// invoices booked on them; everything else as Online.</summary>
    public class Numbering : Online
    {
        /// <summary>
        /// Public, so that a test can read afterwards which booked invoices reached the back end.
        /// </summary>
        public List<InvoiceUpdateRegisterDto> Invoices = [];

        /// <summary>
        /// Entries are numbered by position within one command: three entries sent together become
        /// "1", "2" and "3". Select is lazy, so the numbers are written into the sent entries, and
        /// invoices are added to Invoices, only as the service enumerates the returned stream.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => args![0] switch
        {
            SetRegisterEntriesCommand command => Result<IAsyncEnumerable<RegisterEntryDto>>.SuccessAsync(
                command.Entries.Select((e, i) => { e.Number = (i + 1).ToString(); return e; }).ToAsyncEnumerable()),
            SetRegisterInvoicesCommand command => Result<IAsyncEnumerable<InvoiceUpdateRegisterDto>>.SuccessAsync(
                command.Invoices.Select(i => { Invoices.Add(i); return i; }).ToAsyncEnumerable()),
            _ => base.Invoke(targetMethod, args)
        };
    }

    /// <summary>As Numbering, but the first time booked invoices are sent the back end confirms none of them.</summary>
    public class UnconfirmedOnce : Numbering
    {
        /// <summary>
        /// Set on the first invoice send, so only that send goes unconfirmed; its invoices are
        /// never added to Invoices.
        /// </summary>
        private bool missed;

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            // Every other request, and each invoice send after the first, takes Numbering's path.
            if (args![0] is not SetRegisterInvoicesCommand || missed)
                return base.Invoke(targetMethod, args);
            missed = true;
            // A successful result with an empty stream: the call succeeds but confirms no invoice.
            return Result<IAsyncEnumerable<InvoiceUpdateRegisterDto>>.SuccessAsync(Array.Empty<InvoiceUpdateRegisterDto>().ToAsyncEnumerable());
        }
    }

    /// <summary>The parameters loader of a device that has not got its register yet; it keeps the one it is given.</summary>
    public class NoRegisterYet : Empty
    {
        /// <summary>
        /// Starts as null, so the service finds no register until it sets one.
        /// </summary>
        private object? register;

        /// <summary>
        /// The setter arm stores the value and also yields it; a void setter has no use for that
        /// return value.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => targetMethod!.Name switch
        {
            "get_Register" => register,
            "set_Register" => register = args![0],
            _ => base.Invoke(targetMethod, args)
        };
    }

    /// <summary>
    /// Each optional argument left as null becomes the Offline mediator or the Loader with R1.
    /// </summary>
    private static async Task<RegisterService> NewService(TestDatabase db, IMediator? mediator = null, ICommonParametersLoader? loader = null)
    {
        // Migration runs first, so the main database's tables exist before the seed below.
        await new MainDbMigrator(db.Factory).Migrate();
        // Pooling=false lets each connection close on dispose, so that TestDatabase can delete the
        // files.
        var codeTables = new CodeTableDbContextFactory(new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false").Options);
        await using (var codeTable = codeTables.CreateDbContext())
        {
            await codeTable.Database.EnsureCreatedAsync();
            // The opening balance of 100 is what the expected balances build on: 100 − 20 = 80 and
            // 100 + 50 = 150.
            codeTable.Register!.Add(new Register { Id = "R1", Name = "Main", StartingBalance = 100m });
            await codeTable.SaveChangesAsync();
        }
        await using (var posDb = db.Factory.CreateDbContext())
        {
            // Payment method "G" is marked as cash, so an invoice paid with it counts as the
            // register's cash.
            posDb.PaymentCards.Add(new PaymentCards { Id = "G", Name = "Cash", IsCash = true });
            // One invoice on register code K1, issued now so that today's report covers it. Its
            // single line is a base of 40 plus 10 VAT, 50 in all, paid in full with G.
            var invoice = new Invoice
            {
                RegisterCode = "K1", IssueDateTime = DateTime.Now, InvoiceNumber = 1,
                InvoiceItems = [new InvoiceItem { VATRateId = "S", VATRate = 25m, VATBase = 40m, VATAmount = 10m, Value = 50m }],
                InvoicePayments = [new InvoicePayment { PaymentMethod = "G", Amount = 50m }]
            };
            // The issue form hands over blank, not missing, text fields.
            foreach (object row in new object[] { invoice, invoice.InvoiceItems[0] })
            {
                // Only writable string properties that are still null are filled; values already
                // set, such as RegisterCode, are kept.
                foreach (var text in row.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(row) == null))
                {
                    text.SetValue(row, "");
                }
            }
            posDb.Invoices.Add(invoice);
            await posDb.SaveChangesAsync();
        }
        // Takes every profile in the assembly that holds RegisterProfile.
        var mapper = new MapperConfiguration(c => c.AddMaps(typeof(RegisterProfile).Assembly)).CreateMapper();
        // Interfaces these tests don't use get Empty proxies.
        return new RegisterService(db.Factory, mapper, Empty.Of<IPosAppContext>(newObjects: true), codeTables,
            mediator ?? DispatchProxy.Create<IMediator, Offline>(), Empty.Of<IPosParameterService>(), Empty.Of<ICompanyInfoProvider>(),
            Empty.Of<IPosReportProvider>(), new ClientLocalizer(Empty.Of<IZenmerexStringLocalizer<ClientLocalizationLoader>>()),
            Empty.Of<IZenmerexStringLocalizerFactory>(), loader ?? DispatchProxy.Create<ICommonParametersLoader, Loader>(),
            Empty.Of<ICodeTableCacheService>());

    }

    [Fact]
    public async Task BookedExpenseAndTheDaysCashInvoiceMakeTheRegisterBalance()
    {
        using var db = new TestDatabase();
        var service = await NewService(db);

        // Books an expense of 20 for today; InsertExpense returns whether it was saved.
        Assert.True(await service.InsertExpense(new InsertRegisterEntryExpenseCommand
        {
            Entry = new RegisterEntryDto { Expense = 20m, Date = DateTime.Today, Note = "Postage" }
        }));

        var balance = await service.GetRegisterBalance(new GetRegisterBalanceQuery());
        // Booked is the opening 100 less the 20 expense, 80. The cash invoice is not booked yet,
        // so its 50 is kept apart, and the total is 80 + 50 = 130.
        Assert.Equal(80m, balance.BookedBalance);
        Assert.Equal(50m, balance.UnBookedBalance);
        Assert.Equal(130m, balance.Balance);
    }

    [Fact]
    public async Task AfterTheRegisterSyncTheClosingBooksTheDaysCashIntoTheRegister()
    {
        using var db = new TestDatabase();
        // Keeps whatever register the sync sets, so the test can read it back from the loader.
        var loader = DispatchProxy.Create<ICommonParametersLoader, NoRegisterYet>();
        var service = await NewService(db, DispatchProxy.Create<IMediator, Online>(), loader);

        // The Online mediator answers the register query with R1, which the sync hands to the
        // loader.
        await service.TriggerSynchronization(new SynchronizationRegisterTriggerCommand());
        Assert.Equal("R1", loader.Register?.RegisterId);
        // Gathers the cash invoices of R1/K1 to be booked; here that is the one seeded invoice of
        // 50.
        var invoices = await service.GetRegisterInvoiceData(new GetRegisterCashFlowDataQuery { RegisterId = "R1", RegisterCode = "K1" });
        // Item1 of the returned tuple is the success flag.
        Assert.True((await service.BookRegisterEntry(invoices)).Item1);

        await using var check = db.Factory.CreateDbContext();
        // Booking makes a single entry with 50 as its inflow, and the booked balance grows from
        // 100 to 150.
        Assert.Equal(50m, Assert.Single(check.RegisterEntry).Inflow);
        Assert.Equal(150m, (await service.GetRegisterBalance(new GetRegisterBalanceQuery())).BookedBalance);
    }

    /// <summary>The booked invoice takes its entry's number once the back end has numbered the entry, and
    /// is sent to the back end with it; if the back end did not confirm it, it goes again with the next sync.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task ABookedInvoiceTakesItsEntrysNumberAndGoesToTheBackEnd(bool firstSendUnconfirmed)
    {
        using var db = new TestDatabase();
        // Either proxy numbers entries; UnconfirmedOnce also leaves the first invoice send
        // unconfirmed.
        var backEnd = firstSendUnconfirmed ? DispatchProxy.Create<IMediator, UnconfirmedOnce>() : DispatchProxy.Create<IMediator, Numbering>();
        var service = await NewService(db, backEnd, DispatchProxy.Create<ICommonParametersLoader, NoRegisterYet>());

        // The first sync gives the loader its register before anything is booked.
        await service.TriggerSynchronization(new SynchronizationRegisterTriggerCommand());
        var invoices = await service.GetRegisterInvoiceData(new GetRegisterCashFlowDataQuery { RegisterId = "R1", RegisterCode = "K1" });
        Assert.True((await service.BookRegisterEntry(invoices)).Item1);
        // If the first send went unconfirmed, a second sync sends the invoice again, this time
        // along Numbering's path.
        if (firstSendUnconfirmed)
            Assert.True(await service.TriggerSynchronization(new SynchronizationRegisterTriggerCommand()));

        await using var check = db.Factory.CreateDbContext();
        var invoice = await check.Invoices.SingleAsync();
        // The invoice carries "1", the number Numbering gave the only entry, and is no longer
        // marked for sync.
        Assert.Equal(("1", false), (invoice.RegisterNumber, invoice.RegisterSyncRequired));
        // Both proxies derive from Numbering, and the cast through object reaches its list. Single
        // confirms the invoice was recorded exactly once, since an unconfirmed send records
        // nothing.
        var sent = Assert.Single(((Numbering)(object)backEnd).Invoices);
        // The record sent carries the stored invoice's ID, its entry's number and the register.
        Assert.Equal((invoice.Id, "1", "R1"), (sent.InvoiceId, sent.RegisterNumber, sent.RegisterId));
    }

    [Fact]
    public async Task ClosingReportSumsTheDaysInvoicesByVatRateAndPayment()
    {
        using var db = new TestDatabase();
        var service = await NewService(db);

        // The report covers today only, so just the seeded invoice falls in range.
        var report = await service.GetRegisterReportData(new GetRegisterReportDataQuery
        {
            Filter = new RegisterReportDto { DateFrom = DateTime.Today, DateTo = DateTime.Today }
        });

        // One report containing one day.
        var day = Assert.Single(Assert.Single(report.ReportList).DayData);
        Assert.Single(day.Invoices);
        var vat = Assert.Single(day.VATSummary);
        // One VAT group from one invoice: base 40, VAT 10, total 50.
        Assert.Equal((40m, 10m, 50m, 1), (vat.ValueWithoutVAT, vat.VAT, vat.ValueWithVAT, vat.NumberOfInvoices));
        var cash = Assert.Single(day.PaymentSummary);
        // The payment name comes from the "Cash" card row; its 50 is all of the day's 50, so 100
        // percent.
        Assert.Equal(("Cash", 50m, 100m), (cash.PaymentName, cash.Amount, cash.PercentOfTotal));
    }
}
