/*
 * Handles GetItemInventoryByWarehouseQuery by opening a DI scope, resolving IItemClientService and
 * passing the query and token to GetItemInventoryByWarehouse. The returned InventoryDto stream is
 * wrapped in a success result without being enumerated. Any exception from resolving or calling
 * the service reaches the sender uncaught.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Item.Queries;

public class GetItemInventoryByWarehouseQueryHandler : IRequestHandler<GetItemInventoryByWarehouseQuery, Result<IAsyncEnumerable<InventoryDto>>>
{
    public GetItemInventoryByWarehouseQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<InventoryDto>>> Handle(GetItemInventoryByWarehouseQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IItemClientService service = scope.ServiceProvider.GetRequiredService<IItemClientService>();
        return await Result<IAsyncEnumerable<InventoryDto>>.SuccessAsync(service.GetItemInventoryByWarehouse(request, cancellationToken));
    }
}
