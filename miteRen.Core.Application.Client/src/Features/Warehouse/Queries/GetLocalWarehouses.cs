/*
 * A parameterless query for warehouses, answered by IWarehouseService resolved from a per-request
 * DI scope. The service's Result is returned as is. No exception handling happens here, so service
 * failures reach the caller. The scope ends when Handle returns.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Warehouse.Queries;

public class GetLocalWarehousesQuery : IRequest<Result<List<WarehouseDto>>>
{
}

public class GetLocalWarehousesQueryHandler : IRequestHandler<GetLocalWarehousesQuery, Result<List<WarehouseDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }
    
    public GetLocalWarehousesQueryHandler(
        IServiceScopeFactory serviceScopeFactory
        )
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    
    public async Task<Result<List<WarehouseDto>>> Handle(GetLocalWarehousesQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IWarehouseService>();
        var data = await service.GetWarehouses(request, cancellationToken);
        
        // The data is already awaited, so Task.FromResult only re-wraps it.
        return await Task.FromResult(data);
    }

    
}
