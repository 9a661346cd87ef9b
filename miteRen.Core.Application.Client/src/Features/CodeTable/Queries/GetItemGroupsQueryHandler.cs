/*
 * Answers a MediatR request for item groups by resolving the item group service from a fresh DI
 * scope, listing its results and wrapping them in a success result. Any exception thrown while
 * resolving or enumerating becomes a failure result that carries only the exception message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetItemGroupsQueryHandler : IRequestHandler<GetItemGroupsQuery, Result<IEnumerable<ItemGroupDto>>>
    {
        public GetItemGroupsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<ItemGroupDto>>> Handle(GetItemGroupsQuery request, CancellationToken cancellationToken)
        {
            // The scope and the services resolved from it are disposed when Handle returns, after
            // the list has been built.
            using var scope = ServiceScopeFactory.CreateScope();
            try
            {
                var _itemGroupService = scope.ServiceProvider.GetRequiredService<IItemGroupService>();
                var _dto = _itemGroupService.GetItems(request, cancellationToken).ToList();
                return await Result<IEnumerable<ItemGroupDto>>.SuccessAsync(_dto);
            }
            catch (Exception x)
            {
                return await Result<IEnumerable<ItemGroupDto>>.FailureAsync(x.Message);
            }
        }
    }
}
