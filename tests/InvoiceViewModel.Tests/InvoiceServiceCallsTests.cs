/*
 * Tests two InvoiceService calls against the shared InvoiceDatabase: storing a sales-book
 * connection on a draft, and counting unsynchronized invoices. NewDraft creates a draft for the
 * given device with one line of 10.00 at 22 %.
 */
using Invoice.Tests;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Infrastructure.Client.Services.Invoice;

namespace InvoiceViewModel.Tests;

/// <summary>
/// The invoice service calls the register invoice view model makes for the sales-book connection
/// (header) and the unsynchronized count (register state).
/// </summary>
public class InvoiceServiceCallsTests : IClassFixture<InvoiceDatabase>
{
    private readonly InvoiceService service;

    public InvoiceServiceCallsTests(InvoiceDatabase db) => service = db.Service;

    private async Task<string> NewDraft(string device)
    {
        var invoice = new InvoiceDto { Id = GuidHelper.GetUUID(), BusinessPremiseId = "P1", ElectronicDeviceId = device, Year = 2026 };
        Assert.True(await service.NewInvoice(new NewInvoiceCommand { Invoice = invoice }));
        var added = await service.AddInvoiceItem(new AddInvoiceItemCommand { InvoiceItemDto = new InvoiceItemDto { InvoiceId = invoice.Id, ItemCode = "I1", ItemPrice = 10m, Quantity = 1, VATRate = 22, VATRateId = "S" } });
        Assert.True(added.Succeeded, added.ErrorLines);
        return invoice.Id;
    }

    [Fact]
    public async Task SalesBookConnection_IsStoredAndMovesIssueDate_UnknownInvoiceFails()
    {
        var id = await NewDraft("SB");
        var date = new DateTime(2026, 3, 4, 10, 0, 0);

        // The sales-book number, serial and date are stored on the draft, and the date also
        // becomes the draft's issue date.
        var result = await service.UpdateSalesBookConnection(id, new SalesBookDto { InvoiceNumber = "17", SerialNumber = "A-2", IssueDateTime = date });

        Assert.True(result.Succeeded);
        var draft = await service.GetDraftInvoice(new GetDraftInvoiceQuery { Id = id });
        Assert.Equal(("17", "A-2", date, date), (draft.SalesBookInvoiceNumber, draft.SalesBookSerialNumber, draft.SalesBookInvoiceDate, draft.IssueDateTime));
        // An id with no matching invoice gives a failed result rather than an exception.
        Assert.False((await service.UpdateSalesBookConnection("missing", new SalesBookDto())).Succeeded);
    }

    [Fact]
    public async Task UnsynchronizedCount_CountsIssuedInvoicesOnly()
    {
        // Measured against a starting count, because the class's tests share one database and
        // earlier invoices may already be counted.
        var before = await service.GetUnsynchronizedInvoiceCount();
        var id = await NewDraft("UC");
        Assert.Equal(before, await service.GetUnsynchronizedInvoiceCount());   // a draft is not counted

        // Finishing turns the draft into an issued, unsynchronized invoice, which raises the count
        // by one.
        await service.FinishInvoice(new FinishInvoiceCommand { Id = id, Payments = [new InvoicePaymentDto { PaymentMethod = "G", Amount = 10m }] });

        Assert.Equal(before + 1, await service.GetUnsynchronizedInvoiceCount());
    }
}
