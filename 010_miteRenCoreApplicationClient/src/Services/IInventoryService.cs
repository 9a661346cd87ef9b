using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;

namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Local stock lookup.
    /// </summary>
    public interface IInventoryService
    {
        /// <summary>
        /// Synchronous call for a single item.
        /// </summary>
        InventoryDto GetItemInventory(string itemCode);
        List<InventoryDto> GetInventory(GetLocalItemInventoryQuery query, CancellationToken cancellationToken = default);

    }
}
