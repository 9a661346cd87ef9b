using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;

public class GetItemCopyDocumentItemsQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceItemDto>>>
{
    /// <summary>
    /// Must be set before sending; the null-forgiving default only silences the compiler.
    /// </summary>
    public ItemCopyDocumentDto Document { get; set; } = null!;
}

public class GetItemCopyDocumentItemsQueryHandler : IRequestHandler<GetItemCopyDocumentItemsQuery, Result<IAsyncEnumerable<InvoiceItemDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public GetItemCopyDocumentItemsQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<Result<IAsyncEnumerable<InvoiceItemDto>>> Handle(GetItemCopyDocumentItemsQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

        // Returned unenumerated, so a remote failure is never a failure result from this handler.
        var result = service.GetItemCopyDocumentItems(request, cancellationToken);

        return await Result<IAsyncEnumerable<InvoiceItemDto>>.SuccessAsync(result);
    }
}
