/*
 * Fetches the warehouse list from the server. The handler resolves IWarehouseRemoteService from a
 * new DI scope for each call and passes the authorized query, with the pre-processor's headers and
 * URL, to GetWarehouses. The result is returned without a Result wrapper.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.RPC.Warehouse.Queries;

public class GetWarehousesQuery : AuthorizedRpcBase, IRequest<List<WarehouseDto>?>
{
}
public class GetWarehousesQueryHandler : IRequestHandler<GetWarehousesQuery, List<WarehouseDto>?>
{
    public GetWarehousesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<List<WarehouseDto>?> Handle(GetWarehousesQuery request, CancellationToken cancellationToken)
    {
        // The scope is disposed when Handle returns, after the awaited GetWarehouses call has
        // finished.
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IWarehouseRemoteService>();
        var items = await service.GetWarehouses(request, cancellationToken);
        // A null list from the service is passed through as null, so callers must handle both null
        // and empty lists.
        return await Task.FromResult(items);
    }
}
