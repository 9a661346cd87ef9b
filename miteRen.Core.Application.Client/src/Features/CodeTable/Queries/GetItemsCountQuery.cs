/*
 * Counts items. The handler takes an empty request, resolves the item service from a new DI scope
 * and returns its integer count as a success result, or a failure result with the exception
 * message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    /// <summary>
    /// Carries no parameters; it only routes the count request to its handler.
    /// </summary>
    public class GetItemsCountQuery : IRequest<Result<int>>
    {
    }

    public class GetItemsCountQueryHandler : IRequestHandler<GetItemsCountQuery, Result<int>>
    {
        #region

        public IServiceScopeFactory ServiceScopeFactory { get; }
        public GetItemsCountQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }
        #endregion
        public async Task<Result<int>> Handle(GetItemsCountQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            try
            {
                var _itemService = scope.ServiceProvider.GetRequiredService<IItemService>();
                // The call returns the count itself rather than a task, so it finishes before the
                // scope is disposed.
                var _dto = _itemService.GetItemsCount(request, cancellationToken);
                return await Result<int>.SuccessAsync(_dto);
            }
            catch (Exception x)
            {
                return await Result<int>.FailureAsync(x.Message);
            }
        }
    }
}
