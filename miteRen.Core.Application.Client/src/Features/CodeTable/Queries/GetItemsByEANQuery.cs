/*
 * Looks up items by EAN through the item service, which is resolved per request from its own DI
 * scope. The whole query object is handed to the service, and the listed results or the caught
 * exception's message come back wrapped in a result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetItemsByEANQuery : IRequest<Result<IEnumerable<ItemEANDto>>>
    {
        /// <summary>
        /// Non-nullable but has no initializer, so it stays null unless the sender sets it.
        /// </summary>
        public string EAN { get; set; }
    }


    public class GetItemsByEANQueryHandler : IRequestHandler<GetItemsByEANQuery, Result<IEnumerable<ItemEANDto>>>
    {
        public GetItemsByEANQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<ItemEANDto>>> Handle(GetItemsByEANQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            try
            {
                var _itemService = scope.ServiceProvider.GetRequiredService<IItemService>();
                var _dto = _itemService.GetItemsByEAN(request, cancellationToken).ToList();
                return await Result<IEnumerable<ItemEANDto>>.SuccessAsync(_dto);
            }
            catch (Exception x)
            {
                // Only the message is kept; the exception type and stack trace are dropped.
                return await Result<IEnumerable<ItemEANDto>>.FailureAsync(x.Message);
            }
        }
    }
}
