/*
 * Reads point-of-sale warehouse data through a database context created and disposed on each call.
 * GetWarehouse finds the warehouse set for one business premise and device through stored
 * parameters. It keeps the first one found in the database in a static field, and later calls on
 * any instance return that copy without a query. GetWarehouses lists all warehouses ordered by
 * name and wraps the outcome in a Result.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace miteRen.Infrastructure.Client.Services;

public class WarehouseService : IWarehouseService
{
    public WarehouseService(IPosDbContextFactory dbFactory, IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }
    /// <summary>
    /// Static, so all instances share it. It is set only when a database row matched, and nothing
    /// here clears it.
    /// </summary>
    private static WarehouseDto? Warehouse { get; set; }

    public ValueTask<WarehouseDto?> GetWarehouse(GetWarehouseQuery request, CancellationToken cancellationToken = default)
    {
        // Once the field is set, the request's premise and device are not compared, so every
        // request gets the same warehouse.
        if (Warehouse is not null)
        {
            return ValueTask.FromResult(Warehouse);
        }

        return new ValueTask<WarehouseDto?>(GetWarehouseAsync(request, cancellationToken));
    }

    public async Task<Result<List<WarehouseDto>>> GetWarehouses(GetLocalWarehousesQuery request, CancellationToken cancellationToken = default)
    {
        try
        {
            var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

            await using (dbContext)
            {
                // ProjectTo makes the AutoMapper mapping part of the query, and AsNoTracking skips
                // change tracking for this read-only list.
                var warehouses = await dbContext.Warehouses.AsNoTracking().OrderBy(o => o.Name).ProjectTo<WarehouseDto>(Mapper.ConfigurationProvider).ToListAsync(cancellationToken);
                return Result<List<WarehouseDto>>.Success(warehouses);
            }
        }
        catch (Exception ex)
        {
            // Any failure, including cancellation, becomes a Failure that carries only the
            // exception message.
            return Result<List<WarehouseDto>>.Failure(ex.Message);
        }
    }

    private async Task<WarehouseDto?> GetWarehouseAsync(GetWarehouseQuery request, CancellationToken cancellationToken = default)
    {
        try
        {
            var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

            await using (dbContext)
            {
                // The value of the WarehouseCode parameter for this premise and device is used as
                // the warehouse Id in the next lookup.
                var warehouseId = await dbContext.Parameter.AsNoTracking().Where(f => f.Name == "WarehouseCode" && f.BuisnessPremiseId == request.BusinessPremiseId && f.ElectronicDeviceId == request.ElectronicDeviceID).Select(s => s.Value).FirstOrDefaultAsync(cancellationToken);

                var warehouseDb = await dbContext.Warehouses.AsNoTracking().FirstOrDefaultAsync(f => f.Id == warehouseId, cancellationToken);
                // With no matching row, the DTO is built from the two parameters alone, using
                // empty strings for missing values. It is not cached, so the next call queries
                // again.
                if (warehouseDb is null)
                {
                    var warehouseName = await dbContext.Parameter.AsNoTracking().Where(f => f.Name == "WarehouseName" && f.BuisnessPremiseId == request.BusinessPremiseId && f.ElectronicDeviceId == request.ElectronicDeviceID).Select(s => s.Value).FirstOrDefaultAsync(cancellationToken);

                    return new WarehouseDto
                    {
                        Code = warehouseId ?? string.Empty,
                        Name = warehouseName ?? string.Empty
                    };
                }
                Warehouse = Mapper.Map<WarehouseDto>(warehouseDb);
                return Warehouse;
            }
        }
        catch (Exception)
        {
            // Errors give null and leave the cached field as it was.
            return null;
        }
    }
}
