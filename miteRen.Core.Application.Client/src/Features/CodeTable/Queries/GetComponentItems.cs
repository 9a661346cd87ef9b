/*
 * Answers a query for the components of one item with a lazy async stream wrapped in a success
 * Result. The iterator opens its own DI scope and resolves IItemService only when the caller
 * starts enumerating. The scope is disposed when enumeration ends or the enumerator is disposed,
 * such as on an early break.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{

    public class GetComponentItemsQuery : IRequest<Result<IAsyncEnumerable<ComponentItemDto>>>
    {
        public ItemDto Item { get; set; }
    }

    public class GetComponentItemsQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetComponentItemsQuery, Result<IAsyncEnumerable<ComponentItemDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        /// <summary>
        /// Because of EnumeratorCancellation, the token passed to Handle and any token the consumer
        /// supplies through WithCancellation both reach the service call.
        /// </summary>
        private async IAsyncEnumerable<ComponentItemDto> StreamComponentItems(GetComponentItemsQuery request, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IItemService>();
            await foreach (var item in service.GetComponentItems(request, cancellationToken))
            {
                yield return item;
            }
        }
        public async  Task<Result<IAsyncEnumerable<ComponentItemDto>>> Handle(GetComponentItemsQuery request, CancellationToken cancellationToken)
        {
            // The stream is not enumerated here. The caller enumerates it after Handle has returned;
            // the scope lives for as long as the enumeration.
            var result = StreamComponentItems(request, cancellationToken);
            // No item has been read yet, so an exception from the service reaches the consumer
            // during enumeration, not as a failure Result.
            return await Result<IAsyncEnumerable<ComponentItemDto>>.SuccessAsync(result);
           
        }
    }

}
