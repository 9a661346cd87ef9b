/*
 * Passes date, paging and identifier criteria for invoices to the remote service's GetInvoices.
 * The query's defaults are the widest values each type allows, so a caller can set just the
 * filters it needs. The handler opens a DI scope, resolves IInvoiceRemoteService and wraps the
 * returned stream in a success result without enumerating it.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;

public class GetInvoicesQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceDto>>>
{
    /// <summary>
    /// DateTime.MinValue to DateTime.MaxValue puts no bound on either end until a caller narrows
    /// the range.
    /// </summary>
    public DateTime DateFrom { get; set; } = DateTime.MinValue;
    public DateTime DateTo { get; set; } = DateTime.MaxValue;

    public int Skip { get; set; } = 0;

    /// <summary>
    /// With Skip at 0 and Take at int.MaxValue, an unset query asks for everything, starting from
    /// the first row.
    /// </summary>
    public int Take { get; set; } = int.MaxValue;

    public string FURSNumber { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    public bool IgnoreCreatedBy { get; set; } = false;
    public bool ReturnOtherRegisters { get; set; } = false;
    public string SearchQuery { get; set; } = string.Empty;
}

public class GetInvoicesQueryHandler : IRequestHandler<GetInvoicesQuery, Result<IAsyncEnumerable<InvoiceDto>>>
{
    public GetInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<InvoiceDto>>> Handle(GetInvoicesQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IInvoiceRemoteService service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
        return await Result<IAsyncEnumerable<InvoiceDto>>.SuccessAsync(service.GetInvoices(request, cancellationToken));
    }
}
