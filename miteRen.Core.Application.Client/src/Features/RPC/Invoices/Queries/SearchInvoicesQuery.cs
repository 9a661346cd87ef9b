/*
 * Carries the same criteria and defaults as GetInvoicesQuery but is routed to the remote service's
 * SearchInvoices instead of GetInvoices. The handler opens a DI scope, resolves
 * IInvoiceRemoteService, forwards the whole query with the token and wraps the stream in a success
 * result without enumerating it. Exceptions from resolving or calling the service are not caught.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;

public class SearchInvoicesQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceDto>>>
{
    public DateTime DateFrom { get; set; } = DateTime.MinValue;
    public DateTime DateTo { get; set; } = DateTime.MaxValue;

    /// <summary>
    /// Together with Take at int.MaxValue, this default asks for every row, starting from the first
    /// one.
    /// </summary>
    public int Skip { get; set; } = 0;

    public int Take { get; set; } = int.MaxValue;

    public string FURSNumber { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    public bool IgnoreCreatedBy { get; set; } = false;
    public bool ReturnOtherRegisters { get; set; } = false;
    /// <summary>
    /// Defaults to empty text, not null, like the other string criteria.
    /// </summary>
    public string SearchQuery { get; set; } = string.Empty;
}

public class SearchInvoicesQueryHandler : IRequestHandler<SearchInvoicesQuery, Result<IAsyncEnumerable<InvoiceDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public SearchInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<Result<IAsyncEnumerable<InvoiceDto>>> Handle(SearchInvoicesQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

        var result = service.SearchInvoices(request, cancellationToken);

        return await Result<IAsyncEnumerable<InvoiceDto>>.SuccessAsync(result);
    }
}
