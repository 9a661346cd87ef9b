/*
 * Local warehouse lookups. The list comes wrapped in a Result, while the single lookup returns a
 * ValueTask whose WarehouseDto may be null.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;

namespace miteRen.Core.Application.Client.Services;

public interface IWarehouseService
{
    Task<Result<List<WarehouseDto>>> GetWarehouses(GetLocalWarehousesQuery request, CancellationToken cancellationToken = default);
    ValueTask<WarehouseDto?> GetWarehouse(GetWarehouseQuery request, CancellationToken cancellationToken = default);
}
