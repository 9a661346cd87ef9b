/*
 * Runs InvoiceService against the shared InvoiceDatabase through a draft's whole life. This covers
 * creating the draft and its lines, and finishing it into a numbered invoice with payments and
 * VAT. It then covers changing payments, print copies and fiscal data on the issued invoice, along
 * with draft housekeeping, void checks and paged search. All tests in the class use one database,
 * so each test gives its drafts a device id of its own. Invoice numbers and the draft and
 * unfiscalized counts are queried per premise and device, which keeps the tests apart. NewDraft,
 * Line and Cash build the inputs.
 */
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.CodeTableMigrations;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Infrastructure.Client.Services.Invoice;

namespace Invoice.Tests;

public class InvoiceServiceTests : IClassFixture<InvoiceDatabase>
{
    private readonly InvoiceService service;
    private readonly InvoiceDatabase db;

    public InvoiceServiceTests(InvoiceDatabase db)
    {
        this.db = db;
        service = db.Service;
    }

    /// <summary>
    /// Creates the draft header with NewInvoice, then adds each line after stamping it with the new
    /// invoice's id. A failed add stops the test and shows the service's error lines. Given no
    /// items, the draft is left without lines.
    /// </summary>
    private async Task<string> NewDraft(string device, params InvoiceItemDto[] items)
    {
        var invoice = new InvoiceDto { Id = GuidHelper.GetUUID(), BusinessPremiseId = "P1", ElectronicDeviceId = device, Year = 2026 };
        Assert.True(await service.NewInvoice(new NewInvoiceCommand { Invoice = invoice }));
        foreach (var item in items)
        {
            item.InvoiceId = invoice.Id;
            var added = await service.AddInvoiceItem(new AddInvoiceItemCommand { InvoiceItemDto = item });
            Assert.True(added.Succeeded, added.ErrorLines);
        }
        return invoice.Id;
    }

    /// <summary>
    /// The item code is built from the price, so lines with different prices get different codes.
    /// </summary>
    private static InvoiceItemDto Line(decimal price, decimal quantity, decimal vat, string vatId) =>
        new() { ItemCode = "I" + price, ItemPrice = price, Quantity = quantity, VATRate = vat, VATRateId = vatId };

    /// <summary>
    /// Every payment built here uses method G. The finish tests expect change to come off these
    /// payments only.
    /// </summary>
    private static InvoicePaymentDto Cash(decimal amount) => new() { PaymentMethod = "G", Amount = amount };

    [Fact]
    public async Task DraftLifecycle_NewDraftTwoLinesQuantityChangedFinish_GivesTotalsVATAndNumber()
    {
        // The draft holds one 12.20 line at 22 % VAT and two 5.00 units at 9.5 %.
        var id = await NewDraft("LIFE", Line(12.20m, 1, 22, "S"), Line(5.00m, 2, 9.5m, "N"));
        var draft = await service.GetDraftInvoice(new GetDraftInvoiceQuery { Id = id });
        var first = draft.Items.Single(i => i.ItemPrice == 12.20m);
        // Raising the first line from 1 to 3 and saving it is what the later total of 46.60
        // depends on: 3 x 12.20 + 2 x 5.00.
        first.Quantity = 3;
        Assert.True(await service.UpdateInvoiceItem(new UpdateInvoiceItemCommand { InvoiceItemDto = first }));

        // 50.00 is paid against a 46.60 total, so the cash payment is expected back reduced to the
        // amount due.
        var invoice = await service.FinishInvoice(new FinishInvoiceCommand { Id = id, Payments = [Cash(50m)] });

        Assert.Equal(DocumentStatus.Completed, invoice.DocumentStatus);
        Assert.Equal(1, invoice.InvoiceNumber);
        Assert.Equal(46.60m, invoice.TotalPayment);                 // 3 x 12.20 + 2 x 5.00
        Assert.Equal(46.60m, invoice.Payments.Single().Amount);     // 3.40 change given back
        // Prices include VAT. 36.60 at 22 % splits into a 30.00 base and 6.60 VAT. 10.00 at 9.5 %
        // gives 10.00 / 1.095 = 9.13 base and 0.87 VAT, rounded to the two price decimals the
        // fixture sets.
        var standard = invoice.Taxes.Single(t => t.RateId == "S");
        Assert.Equal((30.00m, 6.60m), (standard.Base, standard.VATAmount));
        var reduced = invoice.Taxes.Single(t => t.RateId == "N");
        Assert.Equal((9.13m, 0.87m), (reduced.Base, reduced.VATAmount));
        // Finishing took number 1 for this premise and device, so the next number is 2.
        Assert.Equal(2, (await service.GetInvoiceNumber(new GetInvoiceNumberQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "LIFE", Year = 2026 }))!.NextInvoiceNumber);
        // Finishing an invoice that is no longer a draft returns null.
        Assert.Null(await service.FinishInvoice(new FinishInvoiceCommand { Id = id, Payments = [Cash(50m)] }));
    }

    [Fact]
    public async Task Finish_ChangeComesOffCashOnly_AsIsKeepsPaymentsAsPaid()
    {
        // The K payment carries AutoPayments = 1, so sorting on it below puts the K amount first
        // and keeps it apart from the cash one.
        var card = new InvoicePaymentDto { PaymentMethod = "K", Amount = 6m, AutoPayments = 1 };
        var first = await NewDraft("PAY", Line(10m, 1, 22, "S"));
        var asIs = await NewDraft("PAY", Line(10m, 1, 22, "S"));

        // The total is 10. The 6 on K stays whole, and the 20 in cash is cut to the remaining 4.
        var finished = await service.FinishInvoice(new FinishInvoiceCommand { Id = first, Payments = [card, Cash(20m)] });
        // FinishInvoiceAsIs takes the same command but keeps the 20 in cash as paid, with no
        // change taken off.
        var kept = await service.FinishInvoiceAsIs(new FinishInvoiceCommand { Id = asIs, Payments = [Cash(20m)] });

        Assert.Equal([6m, 4m], finished.Payments.OrderByDescending(p => p.AutoPayments).Select(p => p.Amount));
        Assert.Equal(20m, kept.Payments.Single().Amount);
        // Both drafts use device PAY, so the two finishes take numbers 1 and 2 in the order they
        // ran.
        Assert.Equal([1, 2], new[] { finished.InvoiceNumber, kept.InvoiceNumber });
    }

    [Fact]
    public async Task CompoundLine_ComponentsStayUnderIt_AndGoWithIt()
    {
        // The compound line has price 0 and carries its two components as SubItems, which
        // AddInvoiceItem stores together with it.
        var compound = Line(0m, 1, 22, "S");
        compound.SubItems = [Line(3m, 1, 22, "S"), Line(4m, 1, 22, "S")];
        var id = await NewDraft("COMP", compound);

        var draft = await service.GetDraftInvoice(new GetDraftInvoiceQuery { Id = id });
        var line = Assert.Single(draft.Items);
        // The components come back under the single top-level line, numbered with ConsecutiveNr 1
        // and 2.
        Assert.Equal([1, 2], line.SubItems.Select(c => c.ConsecutiveNr).Order());

        Assert.True(await service.RemoveInvoiceItem(new RemoveInvoiceItemCommand { InvoiceItemDto = line }));
        // Checked directly in the database: neither the removed line nor any row whose CompoundId
        // points at it remains.
        await using var context = db.Factory.CreateDbContext();
        Assert.False(await context.InvoiceItems.AnyAsync(i => i.CompoundId == line.Id || i.Id == line.Id));
    }

    [Fact]
    public async Task ComponentItems_OfANewCompoundLine_ComeFromTheCodeTables()
    {
        // The code table file sits at the path the fixture's factory reports. EnsureCreatedAsync
        // creates its tables before seeding.
        var codeTables = new DbContextOptionsBuilder<CodeTableDbContext>().UseSqlite($"Data Source={db.Factory.PathProvider.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var seed = new CodeTableDbContext(codeTables))
        {
            await seed.Database.EnsureCreatedAsync();
            seed.Items!.AddRange(new Item { Id = "MENU", Name = "Menu" }, new Item { Id = "SOUP", Name = "Soup" });
            // MENU is made of 2 SOUP per unit.
            seed.ComponentItems!.Add(new ComponentItem { CompoundId = "MENU", ComponentId = "SOUP", Amount = 2 });
            await seed.SaveChangesAsync();
        }

        // Only the item code and quantity of this line are used. No draft is stored for it.
        var line = new InvoiceItemDto { Id = GuidHelper.GetUUID(), ItemCode = "MENU", Quantity = 3 };
        var component = Assert.Single(await service.GetComponentItems(new GetInvoiceComponentItemsQuery { Item = line }).ToListAsync());
        // The component quantity is the recipe amount times the line quantity, 2 x 3 = 6, and the
        // name comes from the code table.
        Assert.Equal(("SOUP", "Soup", 6m), (component.ItemCode, component.Name, component.Quantity));
    }

    [Fact]
    public async Task Drafts_CountAndNumberingLeaveIssuedAndOtherDevicesApart_DiscardAllKeepsIssued()
    {
        // Device DRAFT ends up with one issued invoice (number 1), a draft with a line, a draft
        // without lines, and a named draft that already holds number 7.
        var issued = await NewDraft("DRAFT", Line(1m, 1, 22, "S"));
        await service.FinishInvoice(new FinishInvoiceCommand { Id = issued });
        var named = await NewDraft("DRAFT", Line(1m, 1, 22, "S"));
        var empty = await NewDraft("DRAFT");
        var draftWithNumber = new InvoiceDto { Id = GuidHelper.GetUUID(), BusinessPremiseId = "P1", ElectronicDeviceId = "DRAFT", Year = 2026, InvoiceNumber = 7, DraftName = "Table 7" };
        await service.NewInvoice(new NewInvoiceCommand { Invoice = draftWithNumber });

        var issuedOnly = await service.GetInvoiceNumber(new GetInvoiceNumberQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "DRAFT", Year = 2026 });
        var withDrafts = await service.GetInvoiceNumber(new GetInvoiceNumberQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "DRAFT", Year = 2026, IncludeDraft = true });
        // Without IncludeDraft only the issued number 1 counts. With it, the draft's 7 is the
        // highest number.
        Assert.Equal((1, 7), (issuedOnly!.CurrentInvoiceNumber, withDrafts!.CurrentInvoiceNumber));
        // There are three drafts. The one passed as CurrentInvoiceId is left out, which gives 2.
        Assert.Equal(2, await service.GetNumberOfDraftInvoices(new GetNumberOfDraftInvoicesQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "DRAFT", CurrentInvoiceId = named }));
        // Only the unnamed, unnumbered draft without lines is listed. The named draft numbered 7
        // is not.
        Assert.Equal(empty, Assert.Single(await service.GetEmptyDraftInvoices(new GetEmptyDraftInvoicesQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "DRAFT" })).Id);

        // An issued invoice cannot be discarded, so this call returns false.
        Assert.False(await service.DiscardDraftInvoice(new DiscardDraftInvoiceCommand { Id = issued }));
        // After DiscardAll, a count with no premise or device finds no drafts at all, while the
        // issued invoice can still be read.
        Assert.True(await service.DiscardDraftInvoice(new DiscardDraftInvoiceCommand { DiscardAll = true }));
        Assert.Equal(0, await service.GetNumberOfDraftInvoices(new GetNumberOfDraftInvoicesQuery()));
        Assert.NotNull(await service.GetInvoice(new GetInvoiceQuery { Id = issued }));
    }

    [Fact]
    public async Task IssuedInvoice_PaymentChangeKeepsOriginalsAsSequenceZero_AndSendsOnlyTheChangeOnceSynchronized()
    {
        var id = await NewDraft("CHG", Line(10m, 1, 22, "S"));
        // The invoice is paid 10 in cash with method G, then given a single K payment in its
        // place.
        var invoice = await service.FinishInvoice(new FinishInvoiceCommand { Id = id, Payments = [Cash(10m)] });
        invoice.Payments = [new InvoicePaymentDto { PaymentMethod = "K", Amount = 10m }];
        var change = new IssuedInvoiceChangeModel { Name = "Ana", Reason = "wrong method", Tag = "O" };

        // The invoice has never been synchronized, so after the change it stays at FullSync and
        // goes out whole.
        Assert.True(await service.UpdateInvoicePayments(invoice, change));
        Assert.Equal(SynchronizationStatus.FullSync, (await service.GetInvoice(new GetInvoiceQuery { Id = id })).SynchronizationStatus);

        // Once the invoice is marked synchronized, a second payment change sets PaymentSync, so
        // only the payment change goes out.
        await service.MarkInvoiceForSynchronization(new SetInvoiceForSynchronizationCommand { InvoiceNumber = invoice.InvoiceNumber!.Value, Year = 2026, SynchronizationStatus = SynchronizationStatus.Synchronized });
        Assert.True(await service.UpdateInvoicePayments(invoice, change));

        var changed = await service.GetInvoice(new GetInvoiceQuery { Id = id });
        Assert.Equal(SynchronizationStatus.PaymentSync, changed.SynchronizationStatus);
        Assert.Equal("K", changed.Payments.Single().PaymentMethod);
        // The original G payment is kept as sequence 0, and each change adds the next sequence:
        // here 1 and 2 for the two K updates.
        Assert.Equal([(0, "G"), (1, "K"), (2, "K")], changed.PaymentsChanges.OrderBy(c => c.Sequence).Select(c => (c.Sequence, c.PaymentMethod)));
    }

    [Fact]
    public async Task IssuedInvoice_PrintCopiesCountFromZero_AndCopiesOrFiscalDataAloneGoOutOnceSynchronized()
    {
        var id = await NewDraft("COPY", Line(10m, 1, 22, "S"));
        var invoice = await service.FinishInvoice(new FinishInvoiceCommand { Id = id, Payments = [Cash(10m)] });
        // Before any copy is printed, the counter is null rather than 0.
        Assert.Null(await service.GetInvoicePrintCopyCounter(new GetInvoicePrintCopyCounterCommand { Id = id }));

        // The first copy is number 0. Because the invoice was never synchronized, it stays at
        // FullSync.
        Assert.Equal(0, (await service.AddInvoicePrintCopy(new AddInvoicePrintCopyCommand { Id = id })).CopyNumber);
        Assert.Equal(SynchronizationStatus.FullSync, (await service.GetInvoice(new GetInvoiceQuery { Id = id })).SynchronizationStatus);
        await service.MarkInvoiceForSynchronization(new SetInvoiceForSynchronizationCommand { InvoiceNumber = invoice.InvoiceNumber!.Value, Year = 2026, SynchronizationStatus = SynchronizationStatus.Synchronized });
        // After synchronization, the next copy is number 1 and sets PrintCopySync.
        Assert.Equal(1, (await service.AddInvoicePrintCopy(new AddInvoicePrintCopyCommand { Id = id, Description = "copy" })).CopyNumber);
        Assert.Equal(1, await service.GetInvoicePrintCopyCounter(new GetInvoicePrintCopyCounterCommand { Id = id }));
        Assert.Equal(SynchronizationStatus.PrintCopySync, (await service.GetInvoice(new GetInvoiceQuery { Id = id })).SynchronizationStatus);

        await service.MarkInvoiceForSynchronization(new SetInvoiceForSynchronizationCommand { InvoiceNumber = invoice.InvoiceNumber!.Value, Year = 2026, SynchronizationStatus = SynchronizationStatus.Synchronized });
        // The finished invoice has no EOR yet, so it is counted as the device's one unfiscalized
        // invoice.
        Assert.Equal(1, (await service.GetNumberOfUnfiscalizedInvoices(new GetNumberOfUnfiscalizedInvoicesQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "COPY" })).Data);
        // Storing EOR and ZOI with RequiresSync on a synchronized invoice sets FiscalizationSync
        // and Fiscalized. This drops the unfiscalized count to 0.
        Assert.True(await service.UpdateInvoiceEOR(new UpdateInvoiceEORCommand { Id = id, EOR = "eor-1", ZOI = "zoi-1", RequiresSync = true }));
        var fiscalized = await service.GetInvoice(new GetInvoiceQuery { Id = id });
        Assert.Equal((SynchronizationStatus.FiscalizationSync, FiscalizationState.Fiscalized), (fiscalized.SynchronizationStatus, fiscalized.VATConfirmationStatus));
        Assert.Equal(0, (await service.GetNumberOfUnfiscalizedInvoices(new GetNumberOfUnfiscalizedInvoicesQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "COPY" })).Data);
    }

    [Fact]
    public async Task IsFullVoid_TakingBackEveryLineOfTheReferencedInvoice()
    {
        var id = await NewDraft("VOID", Line(10m, 1, 22, "S"), Line(5m, 1, 22, "S"));
        var original = await service.FinishInvoice(new FinishInvoiceCommand { Id = id, Payments = [Cash(15m)] });
        // Builds a return that references the original by number, year, premise and device, and
        // takes back its first lines.
        InvoiceDto Return(int lines) => new()
        {
            RefInvoiceNumber = original.InvoiceNumber.ToString()!, RefInvoiceYear = original.Year,
            RefInvoiceBusinessPremiseId = "P1", RefInvoiceElectroniceDeviceId = "VOID",
            Items = original.Items.Take(lines).ToList(),
        };

        // Taking back both lines is a full void and one line is not. With no reference set, the
        // answer is null.
        Assert.True(await service.IsFullVoid(Return(2)));
        Assert.False(await service.IsFullVoid(Return(1)));
        Assert.Null(await service.IsFullVoid(new InvoiceDto { Items = original.Items }));
    }

    [Fact]
    public async Task PagedSearch_FindsAnInvoiceByTheNumberTheListShows()
    {
        var first = await NewDraft("SRCH", Line(1m, 1, 22, "S"));
        var second = await NewDraft("SRCH", Line(2m, 1, 22, "S"));
        await service.FinishInvoice(new FinishInvoiceCommand { Id = first });
        await service.FinishInvoice(new FinishInvoiceCommand { Id = second });

        // The search text is premise, device and number joined by dashes, so P1-SRCH-2 finds only
        // the second invoice.
        var found = await service.GetPagedInvoices(new GetPagedInvoicesQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "SRCH", SearchQuery = "P1-SRCH-2" });

        Assert.Equal(second, Assert.Single(found.InvoicesEnumerable).Id);
    }

    [Fact]
    public async Task UnfiscalizedQuery_WithYearAndNumberZero_ListsTheUnfiscalizedInvoiceOfTheDevice()
    {
        var fiscalized = await NewDraft("UNF", Line(1m, 1, 22, "S"));
        var unfiscalized = await NewDraft("UNF", Line(2m, 1, 22, "S"));
        await service.FinishInvoice(new FinishInvoiceCommand { Id = fiscalized, Payments = [Cash(1m)] });
        await service.FinishInvoice(new FinishInvoiceCommand { Id = unfiscalized, Payments = [Cash(2m)] });
        // Only the first invoice gets fiscal data, which leaves the second as the device's
        // unfiscalized invoice.
        Assert.True(await service.UpdateInvoiceEOR(new UpdateInvoiceEORCommand { Id = fiscalized, EOR = "eor-1", ZOI = "zoi-1", RequiresSync = true }));

        // A year and number of 0 do not narrow the search, so the device's one unfiscalized
        // invoice is found.
        var found = await service.GetPagedInvoices(new GetPagedInvoicesQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "UNF", Year = 0, InvoiceNumber = 0, Unfiscalized = true });

        Assert.Equal(unfiscalized, Assert.Single(found.InvoicesEnumerable).Id);
    }
}
