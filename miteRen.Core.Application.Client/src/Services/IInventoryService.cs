/*
 * Declares local stock reads: one item's inventory by item code, which may be null, and a
 * query-filtered list that accepts cancellation.
 */
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;

namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Local stock lookup.
    /// </summary>
    public interface IInventoryService
    {
        Task<InventoryDto?> GetItemInventory(string itemCode);
        Task<List<InventoryDto>> GetInventory(GetLocalItemInventoryQuery query, CancellationToken cancellationToken = default);

    }
}
