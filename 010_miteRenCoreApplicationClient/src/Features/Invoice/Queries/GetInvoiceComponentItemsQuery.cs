using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

/// <summary>
/// Asks for the component items of Item. Item has no default and may be null.
/// </summary>
public class GetInvoiceComponentItemsQuery : IRequest<Result<IAsyncEnumerable<InvoiceItemDto>>>
{
    public InvoiceItemDto Item { get; set; }
}

public class GetInvoiceComponentItemsQueryHandler : IRequestHandler<GetInvoiceComponentItemsQuery, Result<IAsyncEnumerable<InvoiceItemDto>>>
{
    /// <summary>
    /// Exposed as a public readonly field, where the other handlers use a get-only property.
    /// </summary>
    public readonly IServiceScopeFactory ServiceScopeFactory;

    public GetInvoiceComponentItemsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public async Task<Result<IAsyncEnumerable<InvoiceItemDto>>> Handle(GetInvoiceComponentItemsQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The scope is disposed when Handle returns, but the sequence below is only enumerated
            // later by the caller.
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

            // GetComponentItems is not awaited. It returns a lazy sequence, and this try block
            // only catches exceptions thrown while obtaining it, not while iterating it.
            return await Result<IAsyncEnumerable<InvoiceItemDto>>.SuccessAsync(service.GetComponentItems(request, cancellationToken));
        }
        catch (Exception e)
        {
            return await Result<IAsyncEnumerable<InvoiceItemDto>>.FailureAsync(e.Message);
        }
    }
}
