/*
 * Contract for inventory lookups. Live inventory for items comes back as one awaited result, while
 * the per-warehouse inventory and the inventory weights are streamed as async sequences.
 */
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;

namespace miteRen.Core.Application.Client.Services;

public interface IInventoryClientService
{
    Task<LiveInventoryDto> GetItemInventory(GetItemsInventoryQuery query, CancellationToken cancellationToken = default);

    IAsyncEnumerable<InventoryDto> GetItemInventoryByWarehouse(GetItemInventoryByWarehouseQuery query, CancellationToken cancellationToken = default);

    IAsyncEnumerable<InventoryWeightDto> GetInventoryWeights(GetInventoryWeightsQuery query, CancellationToken cancellationToken = default);
}
