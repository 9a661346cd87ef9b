/*
 * Reads stock records from the local POS database and maps them to inventory DTOs, either for a
 * set of item codes in one warehouse or for a single item code. Each call opens its own context
 * from the factory and disposes it before returning.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.Item;

public class InventoryService(IPosDbContextFactory dbContext, IMapper mapper) : IInventoryService
{
    private IPosDbContextFactory DbContext { get; } = dbContext;
    private IMapper Mapper { get; } = mapper;

    public async Task<List<InventoryDto>> GetInventory(GetLocalItemInventoryQuery query, CancellationToken cancellationToken = default)
    {
        await using PosDbContext? context = await DbContext.CreateDbContextAsync(cancellationToken);
        // A null context gives an empty list; otherwise the item-code and warehouse filter runs in
        // the database, and ProjectTo selects only the DTO's columns.
        return context == null
            ? ([])
            : await context.Inventory.Where(w => query.Ids.Contains(w.ItemCode) 
                                                 && w.WarehouseCode == query.WarehouseId)
                                     .ProjectTo<InventoryDto>(Mapper.ConfigurationProvider).ToListAsync(cancellationToken);
    }
    
    public async Task<InventoryDto?> GetItemInventory(string itemCode)
    {
        await using var context = await DbContext.CreateDbContextAsync();
        // Unlike GetInventory, this takes no cancellation token and does not filter by warehouse;
        // it maps the first matching row in memory, or returns null when no context is available.
        return context == null
            ? null
            : Mapper.Map<InventoryDto>(
                await context.Inventory.Where(w => w.ItemCode == itemCode).FirstOrDefaultAsync());
    }
}
