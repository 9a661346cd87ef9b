/*
 * A parameterless query for shops, answered by IShopService resolved from a new DI scope on each
 * call. The service's Result wrapper, success or failure, is returned unchanged. The scope is
 * disposed when Handle returns. Nothing is caught here, so service exceptions reach the caller.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Shop.Queries;

public class GetShopsQuery : IRequest<Result<List<ShopDto>>>
{
}

public class GetShopsQueryHandler : IRequestHandler<GetShopsQuery, Result<List<ShopDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }
    
    public GetShopsQueryHandler(
        IServiceScopeFactory serviceScopeFactory
        )
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    
    public async Task<Result<List<ShopDto>>> Handle(GetShopsQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var shopService = scope.ServiceProvider.GetRequiredService<IShopService>();
        var shops = await shopService.GetShops(request, cancellationToken);
        
        return await Task.FromResult(shops);
    }

    
}
