/*
 * Exposes the compound items from IItemService as a lazy async stream inside a success Result.
 * Handle only builds the iterator, and the DI scope and service come into being on the first
 * MoveNextAsync.
 */
using System.Runtime.CompilerServices;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    /// <summary>
    /// Carries no criteria; the handler passes this empty request straight to
    /// IItemService.GetCompoundItems.
    /// </summary>
    public class GetCompoundItemsQuery : IRequest<Result<IAsyncEnumerable<ItemDto>>>
    {
    }

    public class GetCompoundItemsQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCompoundItemsQuery, Result<IAsyncEnumerable<ItemDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
        public async Task<Result<IAsyncEnumerable<ItemDto>>> Handle(GetCompoundItemsQuery request, CancellationToken cancellationToken)
        {
            // The stream is not enumerated inside this method. Enumeration happens later, inside a
            // scope that stays alive for the whole enumeration.
            var result = StreamCompoundItems(request, cancellationToken);
            await Task.CompletedTask;
            // Service exceptions are not caught here; they surface to whoever enumerates the
            // stream, after this success Result has been returned.
            return await Result<IAsyncEnumerable<ItemDto>>.SuccessAsync(result);
        }

        private async IAsyncEnumerable<ItemDto> StreamCompoundItems(GetCompoundItemsQuery request, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // Disposed when the iterator body finishes, whether by completion, exception or the
            // consumer disposing the enumerator.
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IItemService>();
            await foreach (var item in service.GetCompoundItems(request, cancellationToken))
            {
                yield return item;
            }
        }
    }
}
