/*
 * Reads and writes item records for the client. Each method opens its own short-lived database
 * context from the factory and maps entities to DTOs. Reads use no change tracking. The
 * synchronous lookups are iterators, so their queries run, and their contexts are disposed, only
 * when the caller enumerates. The async lookups stream rows under the caller's cancellation token.
 * Search and insert also use the code table cache service: GetItemSearch reads its Items list, and
 * InsertItem adds to that list and to ItemsMap after a successful save.
 */
using System.Runtime.CompilerServices;
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.CodeTable.Commands;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Core.Application.Client.Services;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.Item;

public class ItemService(
    IPosDbContextFactory dbFactory,
    IMapper mapper,
    ICodeTableCacheService codeTableCacheService) : IItemService
{
    public IPosDbContextFactory DbFactory { get; } = dbFactory;
    public IMapper Mapper { get; } = mapper;
    public ICodeTableCacheService CodeTableCacheService { get; } = codeTableCacheService;

    /// <summary>
    /// Because this is an iterator, the context created below lives until enumeration finishes or
    /// the caller stops early.
    /// </summary>
    public IEnumerable<ItemDto> GetItems(GetItemsQuery query, CancellationToken cancellationToken = default)
    {
        using var dbContext = DbFactory.CreateDbContext();

        // AsEnumerable switches to in-memory evaluation. Every item row, with its group and VAT,
        // is loaded, and the Id and Group filters below run on the client rather than in SQL.
        var data = dbContext.Items
            .Include(j => j.ItemGroup)
            .Include(j => j.ItemVat)
            .AsNoTracking().AsEnumerable();

        if (query.Id != null)
            data = data.Where(f => f.Id == query.Id);

        if (query.Group != null)
            data = data.Where(f => f.Group == query.Group);

        // ToList builds every DTO before the first one is yielded. When an item has no VAT or
        // group, a placeholder DTO with a freshly generated id and an empty name is used instead
        // of null.
        foreach (var item in data.Select(s => new ItemDto
                 {
                     Id = s.Id,
                     Barcode = s.Barcode ?? string.Empty,
                     Name = s.Name,
                     Name2 = s.Name2,
                     Image = s.Image,
                     Type = s.Type ?? string.Empty,
                     Group = s.Group,
                     MeasurementUnit = s.MeasurementUnit ?? string.Empty,
                     VATRateId = s.VATRateId ?? string.Empty,
                     MinimalPrice = s.MinimalPrice,
                     Price = s.Price,
                     PurchasePrice = s.PurchasePrice,
                     ItemVat = new VatItemDto
                     {
                         Id = s.ItemVat != null ? s.ItemVat.Id : GuidHelper.GetUUID(),
                         Name = s.ItemVat != null ? s.ItemVat.Name : string.Empty,
                         VatRates = s.ItemVat != null ? s.ItemVat.VatRates.Select(s1 => new VatItemRateDto
                         {
                             Id = s1.Id,
                             Rate = s1.Rate,
                             StartDate = s1.StartDate,
                             VatItemId = s1.VatItemId
                         }).ToList() : []
                     },
                     ItemGroup = new ItemGroupDto
                     {
                         Id = s.ItemGroup != null ? s.ItemGroup.Id : GuidHelper.GetUUID(),
                         Name = s.ItemGroup != null ? s.ItemGroup.Name : string.Empty
                     },
                     Consignator = s.Consignator,
                     Supplier = s.Supplier,
                     SupplierItemCode = s.SupplierItemCode,
                     CompoundAmount = s.CompoundAmount,
                     VoucherType = (VoucherType)s.VoucherType,
                     VoucherClause = s.VoucherClause,
                     DiscountGroup1 = s.DiscountGroup1,
                     DiscountGroup2 = s.DiscountGroup2,
                     DiscountGroup3 = s.DiscountGroup3,
                     DiscountGroup4 = s.DiscountGroup4,
                     DiscountGroup5 = s.DiscountGroup5,
                     DefaultDiscountPercent = s.DiscountPercent,
                     SerialNumberMode = s.SerialNumberMode,
                     BatchNumberMode = s.BatchNumberMode,
                     DiscountPercent = s.DiscountPercent,
                     IsCommissionItem = s.IsCommissionItem,
                     ReturnFee = s.ReturnFee,
                     PrintOnIssueNote = s.PrintOnIssueNote,
                     ComparisonCode = s.ComparisonCode
                 }).ToList())
        {
            // Cancellation ends the sequence quietly instead of throwing, so the caller receives
            // only the items yielded so far.
            if (cancellationToken.IsCancellationRequested)
                break;

            // Consumers can rely on Group never being null in the returned DTOs.
            if (item.Group == null)
                item.Group = string.Empty;

            yield return item;
        }
    }

    /// <summary>
    /// Returns the total number of item rows.
    /// </summary>
    public int GetItemsCount(GetItemsCountQuery query, CancellationToken cancellationToken = default)
    {
        using var dbContext = DbFactory.CreateDbContext();

        return dbContext.Items.AsNoTracking().Count();
    }

    /// <summary>
    /// Looks a code up first as an EAN and, only if no EAN row matches, as an item id. With an
    /// empty EAN, every EAN row is returned.
    /// </summary>
    public IEnumerable<ItemEANDto> GetItemsByEAN(GetItemsByEANQuery query,
        CancellationToken cancellationToken = default)
    {
        using var dbContext = DbFactory.CreateDbContext();

        var data = dbContext.EANCodes.AsNoTracking();

        if (!string.IsNullOrEmpty(query.EAN))
            data = data.Where(f => f.CodeEAN == query.EAN);

        // Any and ToList each query the database, so the matching rows are read twice.
        if (data.Any())
        {
            var eanCodes = data.ToList();
            // Duplicates are removed by item code and quantity, and the first row of each pair is
            // kept. For example, rows (A,1), (A,1) and (A,6) give two results.
            var distinctEanCodes = eanCodes.DistinctBy(f => new { f.Code, f.Quantity });
            var eanItems = distinctEanCodes.Select(s => new ItemEANDto
            {
                EAN = s.CodeEAN,
                ItemCode = s.Code,
                Quantity = s.Quantity
            });

            foreach (var item in eanItems)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;

                yield return item;
            }

            yield break;
        }

        // In this fallback, only ItemCode is set in each DTO; EAN and Quantity keep their
        // defaults.
        var itemsById = dbContext.Items.AsNoTracking().Where(f => f.Id == query.EAN);
        foreach (var item in itemsById.Select(s => new ItemEANDto
                 {
                     ItemCode = s.Id
                 }))
        {
            if (cancellationToken.IsCancellationRequested)
                break;

            yield return item;
        }
    }

    /// <summary>
    /// Returns items whose CompoundAmount is greater than zero. Unlike GetItems, which builds each
    /// DTO by hand, this method maps them with AutoMapper.
    /// </summary>
    public async IAsyncEnumerable<ItemDto> GetCompoundItems(
        GetCompoundItemsQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        var data = dbContext.Items
            .AsNoTracking()
            .Where(f => f.CompoundAmount > 0)
            .AsAsyncEnumerable()
            .WithCancellation(cancellationToken);

        await foreach (var item in data)
        {
            yield return Mapper.Map<ItemDto>(item);
        }
    }

    public async IAsyncEnumerable<ComponentItemDto> GetComponentItems(
        GetComponentItemsQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // A missing compound item yields an empty sequence rather than an error.
        if (query.Item == null)
            yield break;

        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        // GroupJoin followed by SelectMany with DefaultIfEmpty is a left join. A component row
        // whose item no longer exists is still returned, with Item null.
        var data = dbContext.ComponentItems.AsNoTracking()
            .Where(ci => ci.CompoundId == query.Item.Id)
            .GroupJoin(
                dbContext.Items.AsNoTracking(),
                ci => ci.ComponentId,
                i => i.Id,
                (ci, gj) => new { ci, gj })
            .SelectMany(
                h => h.gj.DefaultIfEmpty(),
                (h, i) => new { ComponentItem = h.ci, Item = i });

        await foreach (var item in data.AsAsyncEnumerable().WithCancellation(cancellationToken))
        {
            // CompoundName is taken from the query's item, not from the database, so it reflects
            // whatever name the caller passed.
            yield return new ComponentItemDto
            {
                CompoundId = item.ComponentItem.CompoundId,
                CompoundName = query.Item.Name,
                ComponentId = item.ComponentItem.ComponentId,
                ComponentName = item.Item != null ? item.Item.Name : string.Empty,
                Amount = item.ComponentItem.Amount
            };
        }
    }

    /// <summary>
    /// Searches only the in-memory cache and does not touch the database. Matching is a
    /// case-insensitive substring test on IdName or Barcode, so "ab" matches an item whose barcode
    /// is "123AB9".
    /// </summary>
    public IEnumerable<ItemDto> GetItemSearch(GetItemSearchQuery query, CancellationToken cancellationToken = default)
    {
        if (!string.IsNullOrEmpty(query.Query))
        {
            // The Where is lazy: it is evaluated against the cache list at the time the caller
            // enumerates, not at the time of the call.
            return CodeTableCacheService.Items.Where(f =>
                f.IdName.Contains(query.Query, StringComparison.InvariantCultureIgnoreCase)
                || f.Barcode.Contains(query.Query, StringComparison.InvariantCultureIgnoreCase)
            );
        }

        return [];
    }

    public async Task<Result> InsertItem(InsertItemCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        if (command.Item != null)
        {
            var item = command.Item;
            dbContext.Items.Add(Mapper.Map<Core.Domain.Client.Entities.Item>(item));
            // The save happens before the cache updates, so an exception here leaves the cache
            // unchanged.
            await dbContext.SaveChangesAsync(cancellationToken);

            CodeTableCacheService.Items.Add(item);
            // If ItemsMap already has an entry for this Id, TryAdd leaves it in place, even though
            // the list above has just gained the new DTO.
            CodeTableCacheService.ItemsMap.TryAdd(item.Id, item);
            return Result.Success();
        }

        // A null item is reported as a failed Result rather than thrown as an exception.
        return Result.Failure("No item to save!");
    }
}
