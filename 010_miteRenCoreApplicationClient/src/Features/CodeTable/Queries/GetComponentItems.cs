using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{

    /// <summary>
    /// The component items are looked up for the given Item.
    /// </summary>
    public class GetComponentItemsQuery : IRequest<Result<IAsyncEnumerable<ComponentItemDto>>>
    {
        public ItemDto Item { get; set; }
    }

    /// <summary>
    /// Returns a stream of components rather than a list, wrapped in a success Result.
    /// </summary>
    public class GetComponentItemsQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetComponentItemsQuery, Result<IAsyncEnumerable<ComponentItemDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
        public async  Task<Result<IAsyncEnumerable<ComponentItemDto>>> Handle(GetComponentItemsQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IItemService>();
            // The call is not awaited and the stream is not enumerated here. The caller enumerates
            // it after Handle has returned and its scope is disposed.
            var result = service.GetComponentItems(request, cancellationToken);
            // Always reports success. Errors show up only when the stream is enumerated.
            return await Result<IAsyncEnumerable<ComponentItemDto>>.SuccessAsync(result);
           
        }
    }

}
