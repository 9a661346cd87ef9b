/*
 * Checks InvoiceService.SyncEORZOI. The service asks the back end, through IMediator, which of its
 * fiscalized invoices lack fiscal data, and sends the local EOR and ZOI for those invoices only.
 * Backend is a DispatchProxy cast to IMediator: it answers the lookup query and the set command,
 * and records every invoice it is sent. Fiscalized writes a completed invoice with EOR and ZOI
 * directly into the shared database.
 */
using System.Reflection;
using AutoMapper;
using Grpc.Core;
using MediatR;
using Invoice.Tests;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services.Invoice;

namespace Invoice.Tests;

public class SyncEorZoiTests : IClassFixture<InvoiceDatabase>
{
    private readonly InvoiceDatabase db;
    public SyncEorZoiTests(InvoiceDatabase db) => this.db = db;

    /// <summary>Back end that holds the given ids without fiscal data and records what it is sent, reached
    /// through the mediator as the requests' handlers reach it.</summary>
    public class Backend : DispatchProxy
    {
        /// <summary>
        /// Missing is read on every lookup, so a test can make the lookup throw, as the
        /// unsupported-backend test does.
        /// </summary>
        public Func<IEnumerable<string>> Missing = () => [];
        public List<InvoiceUpdateFiscalizationDto> Sent = [];

        /// <summary>
        /// Dispatches on the request passed as the first argument. Any other request throws, so an
        /// unexpected call fails the test.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => args![0] switch
        {
            GetMissingFiscalizationInvoicesQuery query => Result<IAsyncEnumerable<InvoiceFiscalizationLookupDto>>.SuccessAsync(Lookup(query)),
            SetFiscalizationInvoicesCommand command => Result<IAsyncEnumerable<InvoiceUpdateFiscalizationDto>>.SuccessAsync(Store(command)),
            _ => throw new NotSupportedException(method!.Name),
        };

        private async IAsyncEnumerable<InvoiceFiscalizationLookupDto> Lookup(GetMissingFiscalizationInvoicesQuery query)
        {
            var missing = Missing().ToList();
            // Returns only the queried invoices whose ids are in Missing. Task.Yield makes each
            // step complete asynchronously.
            foreach (var invoice in query.Invoices.Where(i => missing.Contains(i.Id))) { await Task.Yield(); yield return invoice; }
        }

        private async IAsyncEnumerable<InvoiceUpdateFiscalizationDto> Store(SetFiscalizationInvoicesCommand command)
        {
            foreach (var invoice in command.Invoices) { await Task.Yield(); Sent.Add(invoice); yield return invoice; }
        }
    }

    private (InvoiceService, Backend) ServiceWith(Func<IEnumerable<string>> missing)
    {
        var remote = DispatchProxy.Create<IMediator, Backend>();
        // The created proxy is also a Backend, which lets the test set Missing and read Sent.
        var backend = (Backend)(object)remote;
        backend.Missing = missing;
        var mapper = new MapperConfiguration(cfg => cfg.AddMaps(typeof(InvoiceService).Assembly)).CreateMapper();
        return (new InvoiceService(db.Factory, mapper, null!, remote), backend);
    }

    private async Task<string> Fiscalized(string eor)
    {
        var invoice = new InvoiceDto { Id = GuidHelper.GetUUID(), BusinessPremiseId = "P1", ElectronicDeviceId = "EZ", Year = 2026 };
        Assert.True(await db.Service.NewInvoice(new NewInvoiceCommand { Invoice = invoice }));
        await using var context = await ((IPosDbContextFactory)db.Factory).CreateDbContextAsync();
        var entity = context.Invoices.Single(i => i.Id == invoice.Id);
        (entity.DocumentStatus, entity.EOR, entity.ZOI) = (DocumentStatus.Completed, eor, "Z" + eor);
        await context.SaveChangesAsync();
        return invoice.Id;
    }

    [Fact]
    public async Task Sync_SendsLocalEorZoiOnlyForInvoicesTheBackendMisses()
    {
        var kept = await Fiscalized("E1");
        var repaired = await Fiscalized("E2");
        var draft = new InvoiceDto { Id = GuidHelper.GetUUID(), BusinessPremiseId = "P1", ElectronicDeviceId = "EZ", Year = 2026 };
        Assert.True(await db.Service.NewInvoice(new NewInvoiceCommand { Invoice = draft }));
        // The back end lacks the E2 invoice and the draft. The draft has no fiscal data and is not
        // sent.
        var (service, backend) = ServiceWith(() => [repaired, draft.Id]);

        var result = await service.SyncEORZOI();

        Assert.True(result.Succeeded && result.Data!.Succeeded);
        Assert.True(result.Data.CheckedCount >= 2);                  // drafts and unfiscalized invoices are not asked about
        Assert.Equal((1, 1, 0), (result.Data.MatchedCount, result.Data.RepairedCount, result.Data.FailedCount));
        var sent = Assert.Single(backend.Sent);
        Assert.Equal(("E2", "ZE2"), (sent.EOR, sent.ZOI));
        // The E1 invoice, which the back end already has, is matched and not sent again.
        Assert.DoesNotContain(backend.Sent, s => s.Id == kept);
    }

    [Fact]
    public async Task Sync_BackendWithoutLookup_ReportsUnsupportedWithTally()
    {
        await Fiscalized("E3");
        // An Unimplemented status from the lookup is reported as an unsupported back end rather
        // than as a failed call.
        var (service, _) = ServiceWith(() => throw new RpcException(new Status(StatusCode.Unimplemented, "")));

        var result = await service.SyncEORZOI();

        Assert.True(result.Succeeded);                               // the tally is still handed back
        Assert.True(result.Data!.UnsupportedBackend);
        Assert.False(result.Data.Succeeded);
    }
}
