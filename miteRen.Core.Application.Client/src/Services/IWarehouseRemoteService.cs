/*
 * Warehouse operations built on the RPC feature's commands and queries: listing warehouses,
 * changing warehouse, and asking whether warehouses are used. The last two return a bool.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Queries;

namespace miteRen.Core.Application.Client.Services;

public interface IWarehouseRemoteService
{
    Task<List<WarehouseDto>> GetWarehouses(GetWarehousesQuery request, CancellationToken cancellationToken = default);
    Task<bool> ChangeWarehouse(ChangeWarehouseCommand request, CancellationToken cancellationToken = default);
    Task<bool> UsesWarehouses(GetWarehouseUseQuery query, CancellationToken cancellationToken = default);
}
