/*
 * Returns an item's component items as a lazy IAsyncEnumerable inside a Result. Handle only wraps
 * the iterator GetComponentItems. Once that iterator is enumerated, it opens its own DI scope,
 * resolves IInvoiceService and relays each item yielded by the service's GetComponentItems.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.CompilerServices;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetInvoiceComponentItemsQuery : IRequest<Result<IAsyncEnumerable<InvoiceItemDto>>>
{
    public InvoiceItemDto Item { get; set; }
}

public class GetInvoiceComponentItemsQueryHandler : IRequestHandler<GetInvoiceComponentItemsQuery, Result<IAsyncEnumerable<InvoiceItemDto>>>
{
    /// <summary>
    /// The iterator reads this field, so every fresh enumeration of the returned sequence creates a
    /// new scope.
    /// </summary>
    public readonly IServiceScopeFactory ServiceScopeFactory;

    public GetInvoiceComponentItemsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public async Task<Result<IAsyncEnumerable<InvoiceItemDto>>> Handle(GetInvoiceComponentItemsQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The scope is created and disposed inside the sequence below, which is only enumerated
            // later by the caller.

            return await Result<IAsyncEnumerable<InvoiceItemDto>>.SuccessAsync(GetComponentItems(request, cancellationToken));
        }
        catch (Exception e)
        {
            // Service errors never reach this catch; they are thrown during enumeration, to the
            // code that enumerates.
            return await Result<IAsyncEnumerable<InvoiceItemDto>>.FailureAsync(e.Message);
        }
    }

    /// <summary>
    /// The scope is disposed when enumeration ends or the enumerator is disposed early.
    /// [EnumeratorCancellation] combines this token with any token passed to WithCancellation.
    /// </summary>
    private async IAsyncEnumerable<InvoiceItemDto> GetComponentItems(GetInvoiceComponentItemsQuery request, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

        await foreach (var item in service.GetComponentItems(request, cancellationToken))
        {
            yield return item;
        }
    }
}
