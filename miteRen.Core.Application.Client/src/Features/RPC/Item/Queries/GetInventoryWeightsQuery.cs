/*
 * Wraps an IItemClientService call in a MediatR request and handler so callers can ask for
 * inventory weights through the mediator. The handler resolves the service from a new DI scope and
 * returns its async stream without enumerating it, so any remote work or error happens later,
 * while the caller iterates.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Item.Queries;

        /// <summary>
        /// Carries no fields of its own; everything the service receives comes from
        /// AuthorizedRpcBase.
        /// </summary>
        public class GetInventoryWeightsQuery : AuthorizedRpcBase, IRequest<IAsyncEnumerable<InventoryWeightDto>>
        {
        }

public class GetInventoryWeightsQueryHandler : IRequestHandler<GetInventoryWeightsQuery, IAsyncEnumerable<InventoryWeightDto>>
{
    public GetInventoryWeightsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    /// <summary>
    /// No catch here, so exceptions raised while the service is resolved or called reach the
    /// mediator's caller.
    /// </summary>
    public async Task<IAsyncEnumerable<InventoryWeightDto>> Handle(GetInventoryWeightsQuery request, CancellationToken cancellationToken)
    {
        using (var scope = ServiceScopeFactory.CreateScope())
        {
            var service = scope.ServiceProvider.GetRequiredService<IItemClientService>();
            // The method has no other await, so this await completes at once.
            await Task.CompletedTask;

            return service.GetInventoryWeights(request, cancellationToken);

        }
    }
}
