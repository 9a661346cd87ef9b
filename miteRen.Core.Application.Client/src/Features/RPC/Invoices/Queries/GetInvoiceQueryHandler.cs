/*
 * Fetches a single invoice from the invoice remote service. Unlike the stream handlers, this one
 * awaits GetInvoice and wraps the finished InvoiceDto in a success result. Any exception from
 * resolving or calling the service reaches the sender instead of becoming a failed Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;

public class GetInvoiceQuery : AuthorizedRpcBase, IRequest<Result<InvoiceDto>>
{
    /// <summary>
    /// Year and FURSNumber default to 0 and the string keys to empty text, so an unset field is
    /// never null.
    /// </summary>
    public int Year { get; set; }
    public int FURSNumber { get; set; }
    public string InternalInvoiceNumber { get; set; } = string.Empty;
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
}

public class GetInvoiceQueryHandler : IRequestHandler<GetInvoiceQuery, Result<InvoiceDto>>
{
    public GetInvoiceQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<InvoiceDto>> Handle(GetInvoiceQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IInvoiceRemoteService service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
        return await Result<InvoiceDto>.SuccessAsync(await service.GetInvoice(request, cancellationToken));
    }
}
