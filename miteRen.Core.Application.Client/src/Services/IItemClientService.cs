/*
 * Declares backend stock and item queries, each taking a query object and an optional cancellation
 * token; single results come back as nullable tasks, per-warehouse and weight data as async
 * streams consumed with await foreach.
 */
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;

namespace miteRen.Core.Application.Client.Services;

/// <summary>
/// Live stock queries against the backend.
/// </summary>
public interface IItemClientService
{
    Task<LiveInventoryDto?> GetItemInventory(GetItemsInventoryQuery query, CancellationToken cancellationToken = default);
    /// <summary>
    /// Stream items may be null.
    /// </summary>
    IAsyncEnumerable<InventoryDto?> GetItemInventoryByWarehouse(GetItemInventoryByWarehouseQuery query, CancellationToken cancellationToken = default);
    /// <summary>
    /// Unlike the per-warehouse stream, weight entries are declared non-nullable.
    /// </summary>
    IAsyncEnumerable<InventoryWeightDto> GetInventoryWeights(GetInventoryWeightsQuery query, CancellationToken cancellationToken = default);
    Task<ItemDto?> GetItem(GetItemQuery query, CancellationToken cancellationToken = default);
}
