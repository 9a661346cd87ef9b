/*
 * Defines a free-text item search request and its handler. The handler resolves the item service
 * from a new DI scope, lists the matching items and returns them as a success result, or returns a
 * failure result holding the exception message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetItemSearchQuery : IRequest<Result<IEnumerable<ItemDto>>>
    {
        /// <summary>
        /// May be null; it reaches the service unchanged inside the request object.
        /// </summary>
        public string? Query { get; set; }
    }

    public class GetItemSearchQueryHandler : IRequestHandler<GetItemSearchQuery, Result<IEnumerable<ItemDto>>>
    {
        public GetItemSearchQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<ItemDto>>> Handle(GetItemSearchQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            try
            {
                var _itemService = scope.ServiceProvider.GetRequiredService<IItemService>();
                // ToList forces any deferred query to run inside the try block, before the scope's
                // services are disposed.
                var _dto = _itemService.GetItemSearch(request, cancellationToken).ToList();
                return await Result<IEnumerable<ItemDto>>.SuccessAsync(_dto);
            }
            catch (Exception x)
            {
                return await Result<IEnumerable<ItemDto>>.FailureAsync(x.Message);
            }
        }
    }
}
