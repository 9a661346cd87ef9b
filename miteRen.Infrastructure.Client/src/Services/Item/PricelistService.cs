/*
 * Serves item prices and discounts from an in-memory copy of the pricelist, discount, item and
 * legal-person tables. ReloadData fills that copy under a semaphore, and the query methods then
 * read it without taking the lock. GetPrices walks a priority chain of pricelists built by
 * GetPricelistOrder, optionally preceded by a per-item forced pricelist, and takes selling price,
 * pricelist price and discount from the first lists that supply each. GetDiscount and
 * GetSpecialOfferDiscount match code-table rules, and the special-offer path calls GetPrices again
 * for the offer's price segment. GetPricesAndDiscounts merges all three per item. Results reflect
 * the database only after ReloadData has completed; GetPriceSegments alone reads a fresh context.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.EntityFrameworkCore;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services.Item;

public partial class PricelistService(IPosDbContextFactory dbFactory, IMapper mapper, ICompanyInfoProvider CompanyInfoProvider, ILegalPersonService legalPersonService, ClientLocalizer loc) : IPricelistService
{
    /// <summary>
    /// Creates the short-lived contexts used by ReloadData and GetPriceSegments; no context is kept
    /// on the instance.
    /// </summary>
    public IPosDbContextFactory DbFactory { get; } = dbFactory;

    public IMapper Mapper { get; } = mapper;

    private ILegalPersonService LegalPersonService { get; set; } = legalPersonService;
    private ClientLocalizer Loc { get; } = loc;
    /// <summary>
    /// Whole pricelist table as of the last reload. Each entry's Items is filled from the
    /// per-pricelist lookup during the reload. The list is replaced rather than mutated, so a
    /// reader holding the old reference keeps a consistent set.
    /// </summary>
    public List<PriceList> DbQueryPriceList { get; set; } = new List<PriceList>();
    /// <summary>
    /// Pricelist items grouped by PriceListId, null until the first load. A lookup returns an empty
    /// sequence for an unknown key, so pricelists without rows get an empty Items list instead of
    /// an error.
    /// </summary>
    public ILookup<string, PriceListItem>? DbQueryPricelistItemLookup { get; set; } = null;
    /// <summary>
    /// Same items keyed by the (PriceListId, ItemCode) pair, so a single pricelist's row for one
    /// item can be found without scanning.
    /// </summary>
    public ILookup<(string PriceListId, string ItemCode), PriceListItem>? DbQueryPricelistItemByPriceListAndItemLookup { get; set; } = null;
    /// <summary>
    /// Items grouped by ItemCode with ordinal comparison. TryGetSalePricesForItems reads it to list
    /// every pricelist price of an item.
    /// </summary>
    private ILookup<string, PriceListItem>? DbQueryPricelistItemByItemLookup { get; set; } = null;
    public List<PriceListLegalPerson> DbQueryLegalPerson { get; set; } = new List<PriceListLegalPerson>();
    public List<miteRen.Core.Domain.Client.Entities.Item> DbQueryItem { get; set; } = new List<miteRen.Core.Domain.Client.Entities.Item>();
    public List<Discount> DbQueryDiscount { get; set; } = new List<Discount>();
    public List<DiscountGroup> DbQueryDiscountGroup { get; set; } = new List<DiscountGroup>();
    public List<Discount2> DbQueryDiscount2 { get; set; } = new List<Discount2>();
    public List<ItemDiscount> DbQueryItemDiscount { get; set; } = new List<ItemDiscount>();
    public int MaxLenLegalPeson { get; set; } = 0;
    /// <summary>
    /// Width of the longest DiscountLegalPerson among Discount2 rows, set during reload when that
    /// table has rows.
    /// </summary>
    public int MaxLenRaldarexLegalPeson { get; set; } = 0;
    /// <summary>
    /// Source of the loyalty, branch, special-offer and regular pricelist ids used by
    /// GetPricelistOrder. While it is null, those ids are null and AddPricelistIfValid skips them.
    /// </summary>
    private CompanyInfoDto? CompanyInfo { get; set; } = null;

    /// <summary>
    /// Set only after every cache is assigned, so the fast path in ReloadData and the check in
    /// TryGetSalePricesForItems never treat a half-filled cache as loaded.
    /// </summary>
    private bool IsLoaded { get; set; } = false;
    /// <summary>
    /// Allows one reload at a time. Callers queued behind a first load return early on the recheck,
    /// and forced reloads run one after another.
    /// </summary>
    private readonly SemaphoreSlim ReloadDataSemaphore = new(1, 1);

    /// <summary>
    /// Loads every cache on the first call and returns at once afterwards unless overrideExisting
    /// is true. The unlocked check is a cheap fast path. The locked recheck decides whether the
    /// load really runs.
    /// </summary>
    public async Task ReloadData(bool overrideExisting = false)
    {
        if (IsLoaded && !overrideExisting)
            return;

        await ReloadDataSemaphore.WaitAsync();
        try
        {
            // Recheck while holding the lock to avoid a thundering herd on startup.
            if (IsLoaded && !overrideExisting)
                return;

            // The context is disposed when the try block ends, after all lists are materialised;
            // nothing loaded here is tracked by it.
            await using PosDbContext dbContext = await DbFactory.CreateDbContextAsync();
            // Started before the table queries, so company info is fetched while they run. Its
            // result is collected by the WhenAll below.
            Task<CompanyInfoDto?> companyInfoTask = CompanyInfoProvider.GetCompanyInfo();
            Task<List<PriceList>> priceListsTask = dbContext.PriceList.AsNoTracking().ToListAsync();
            // Each table query is awaited before the next starts, since one DbContext instance
            // does not support concurrent operations.
            await priceListsTask;
            Task<List<PriceListItem>> priceListItemsTask = dbContext.PriceListItem.AsNoTracking().ToListAsync();
            await priceListItemsTask;
            Task<List<PriceListLegalPerson>> legalPersonsTask = dbContext.PriceListLegalPerson.AsNoTracking().ToListAsync();
            await legalPersonsTask;
            Task<List<miteRen.Core.Domain.Client.Entities.Item>> itemsTask = dbContext.Items.AsNoTracking().ToListAsync();
            await itemsTask;
            Task<List<Discount>> discountsTask = dbContext.Discount.AsNoTracking().ToListAsync();
            await discountsTask;
            Task<List<DiscountGroup>> discountGroupsTask = dbContext.DiscountGroup.AsNoTracking().ToListAsync();
            await discountGroupsTask;
            Task<List<ItemDiscount>> itemDiscountsTask = dbContext.ItemDiscount.AsNoTracking().ToListAsync();
            await itemDiscountsTask;
            Task<List<Discount2>> discount2Task = dbContext.Discount2.AsNoTracking().ToListAsync();
            await discount2Task;
            // The table tasks are already complete here, so this mainly waits for company info and
            // rethrows its failure. A throw skips every assignment below, leaves the previous
            // caches and IsLoaded untouched, and lets a later call retry.
            await Task.WhenAll(companyInfoTask, priceListsTask, priceListItemsTask, legalPersonsTask, itemsTask, discountsTask, discountGroupsTask, itemDiscountsTask, discount2Task);

            CompanyInfo = companyInfoTask.Result;
            DbQueryPriceList = priceListsTask.Result;
            List<PriceListItem> PriceListItems = priceListItemsTask.Result;
            // Three lookups are built from the same item list: by pricelist, by (pricelist, item)
            // pair, and by item code with ordinal comparison.
            DbQueryPricelistItemLookup = PriceListItems.ToLookup(f => f.PriceListId);
            DbQueryPricelistItemByPriceListAndItemLookup = PriceListItems.ToLookup(f => (f.PriceListId, f.ItemCode));
            DbQueryPricelistItemByItemLookup = PriceListItems.ToLookup(f => f.ItemCode, StringComparer.Ordinal);
            foreach (PriceList item in DbQueryPriceList)
            {
                // Each pricelist gets its own copied list of its rows, so later changes to one
                // pricelist's Items do not reach the lookup.
                item.Items = [.. DbQueryPricelistItemLookup[item.Id]];
            }
            DbQueryLegalPerson = legalPersonsTask.Result;
            DbQueryItem = itemsTask.Result;
            DbQueryDiscount = discountsTask.Result;
            DbQueryDiscountGroup = discountGroupsTask.Result;
            DbQueryItemDiscount = itemDiscountsTask.Result;
            DbQueryDiscount2 = discount2Task.Result;

            // The longest LegalPersonFrom is the width that legal person ids are zero-padded to
            // before range comparison in the Zenmerex methods. For example, with a maximum length of
            // 5, id "42" becomes "00042". Text comparison then matches the stored zero-padded
            // bounds. The width stays 0, so no padding is applied, while the table is empty.
            if (DbQueryDiscount.Count > 0)
                MaxLenLegalPeson = DbQueryDiscount.Max(s => s.LegalPersonFrom?.Length ?? 0);

            // Same width rule as above, for the Discount2 legal-person codes.
            if (DbQueryDiscount2.Count > 0)
                MaxLenRaldarexLegalPeson = DbQueryDiscount2.Max(s => s.DiscountLegalPerson.Length);

            // Marked only after every cache is set, so a thrown load leaves the flag false and the
            // next call loads again.
            IsLoaded = true;
        }
        finally
        {
            // Released in finally so a failed load does not block every later reload.
            ReloadDataSemaphore.Release();
        }
    }

    /// <summary>
    /// Iterator method, so nothing runs until the caller enumerates, and the cache is read at that
    /// time. It yields one DTO for the pricelist named by query.ForcedPriceList, or nothing when no
    /// cached pricelist has that id.
    /// </summary>
    public IEnumerable<PriceListDto> GetPricelist(GetPricelistQuery query, CancellationToken cancellationToken = default)
    {
        PriceList? forcedPricelist = DbQueryPriceList.FirstOrDefault(f => f.Id == query.ForcedPriceList);

        if (forcedPricelist != null)
        {
            // An empty FilterItemCodes means all rows of the pricelist. Otherwise only rows whose
            // ItemCode is in the filter are kept, so a filter with no matching codes still yields
            // the pricelist with an empty Items list.
            List<PriceListItem> priceListItemsNative = query.FilterItemCodes.Count > 0
                ? DbQueryPricelistItemLookup![forcedPricelist.Id].Where(w => query.FilterItemCodes.Contains(w.ItemCode)).ToList()
                : [.. DbQueryPricelistItemLookup![forcedPricelist.Id]];

            yield return new PriceListDto
            {
                Id = forcedPricelist.Id,
                Name = forcedPricelist.Name,
                StartDate = forcedPricelist.StartDate,
                EndDate = forcedPricelist.EndDate,
                Items = Mapper.Map<List<PriceListItemDto>>(priceListItemsNative)
            };
        }
    }

    /// <summary>
    /// Prices each distinct (ItemCode, ForcedPriceList) pair once. The forced pricelist of the item
    /// is tried first, and then the ordered chain fills whatever the forced pricelist left open. A
    /// query with no items, or one where no pricelist in the chain exists, returns an empty
    /// dictionary even when forced pricelists are named.
    /// </summary>
    public Dictionary<(string ItemCode, string ForcedPriceList), PriceInfoForItemDto> GetPrices(GetPriceInfoQuery query, CancellationToken cancellationToken = default)
    {
        Dictionary<(string ItemCode, string ForcedPriceList), PriceInfoForItemDto> result = [];
        if (query.Items.Count == 0)
            return result;

        // Ordinal set of the codes being priced. It is handed to CreatePriceListExt for every
        // pricelist in the chain.
        HashSet<string> itemCodes = query.Items.Select(s => s.ItemCode).ToHashSet(StringComparer.Ordinal);
        List<PriceListExt> PricelistOrder = GetPricelistOrder(query, itemCodes);
        // Forced pricelists are not built when the chain is empty, so such items get no entry.
        if (PricelistOrder.Count == 0)
            return result;

        Dictionary<string, PriceListExt> ForcedPricelists = GetForcedPricelists(query);

        foreach (ItemInfo queryItem in query.Items)
        {
            // The same item with the same forced pricelist is priced once; the first occurrence
            // decides.
            if (result.ContainsKey((queryItem.ItemCode, queryItem.ForcedPriceList)))
                continue;

            PriceInfoForItemDto resultItem = new PriceInfoForItemDto { ItemCode = queryItem.ItemCode };
            // Three independent slots. Each pricelist visited may fill any slot still open, so one
            // pricelist can supply the price and another the discount.
            bool hasDiscount = false, hasSellingPrice = false, hasPricelistSellingPrice = false;

            // First check if any specific forced pricelist is defined. A forced item outside its
            // own StartDate..EndDate window, compared against today's date, counts as absent, so
            // the ordered lists below price the item.
            if (!string.IsNullOrEmpty(queryItem.ForcedPriceList) &&
                ForcedPricelists.TryGetValue(queryItem.ForcedPriceList, out var forcedPricelist) &&
                forcedPricelist.ItemsMap.TryGetValue(queryItem.ItemCode, out var forcedPriceListItem) &&
                !(forcedPriceListItem.StartDate > DateTime.Today) &&
                !(forcedPriceListItem.EndDate < DateTime.Today))
            {
                // This continue skips the whole item. It never reaches the ordered loop below, so
                // the result holds no entry for this pair.
                if (queryItem.ForcedPriceList != forcedPricelist.Id)
                    continue;

                // The slot flags are all false at this point, so the forced row always writes the
                // price, the discount and the pricelist reference. The ordered loop then fills
                // only what is still open or zero.
                var priceListItem = forcedPriceListItem;
                if (!hasSellingPrice)
                {
                    resultItem.SellingPrice = priceListItem.SellingPrice;
                    resultItem.PricelistSellingPriceWithoutVAT = priceListItem.SellingPriceWithoutVAT;
                    resultItem.SellingPriceWithoutVAT = priceListItem.SellingPriceWithoutVAT;

                    if (!forcedPricelist.IsSpecialOffer)
                    {
                        hasPricelistSellingPrice = true;
                        resultItem.PricelistSellingPrice = priceListItem.SellingPrice;
                        resultItem.PricelistSellingPriceWithoutVAT = priceListItem.SellingPriceWithoutVAT;
                    }

                    resultItem.Description = forcedPricelist.Name;

                    // A zero price does not close the slot, so a later pricelist in the chain may
                    // still overwrite it.
                    if (resultItem.SellingPrice > 0)
                        hasSellingPrice = true;
                }

                if (!hasPricelistSellingPrice && !forcedPricelist.IsSpecialOffer)
                {
                    resultItem.PricelistSellingPrice = priceListItem.SellingPrice;
                    resultItem.PricelistSellingPriceWithoutVAT = priceListItem.SellingPriceWithoutVAT;
                    if (string.IsNullOrEmpty(resultItem.Description))
                        resultItem.Description = forcedPricelist.Name;

                    if (resultItem.PricelistSellingPrice > 0)
                        hasPricelistSellingPrice = true;
                }

                if (!hasDiscount)
                {
                    resultItem.Discount = priceListItem.DiscountPercent;
                    resultItem.DiscountDescription = forcedPricelist.Name;
                    if (resultItem.Discount > 0)
                        hasDiscount = true;
                }

                // DiscountToZero is sticky: once any visited row sets it, it stays true for the
                // item.
                if (priceListItem.DiscountPercentToZero == true)
                {
                    resultItem.DiscountToZero = true;
                }

                resultItem.Pricelist = new PriceListBaseDto
                {
                    Id = forcedPricelist.Id,
                    Name = forcedPricelist.Name
                };
            }

            // Walks the chain in priority order. Example: special offer A has price 8 and discount
            // 0, and regular R has price 10 and discount 5. A sets SellingPrice 8 and Description
            // A but not the pricelist price. R then sets PricelistSellingPrice 10 and Discount 5,
            // so all slots are filled and the loop breaks with Pricelist R.
            foreach (PriceListExt pricelist in PricelistOrder)
            {
                if (!pricelist.ItemsMap.TryGetValue(queryItem.ItemCode, out var itemsMap)) continue;

                // Null StartDate or EndDate means an open bound. The row is skipped only when
                // today is outside a bound that is set.
                if (itemsMap.StartDate is DateTime start && start > DateTime.Today)
                    continue;
                if (itemsMap.EndDate is DateTime end && end < DateTime.Today)
                    continue;

                var priceListItem = itemsMap;

                if (!hasSellingPrice)
                {
                    resultItem.SellingPrice = priceListItem.SellingPrice;
                    resultItem.SellingPriceWithoutVAT = priceListItem.SellingPriceWithoutVAT;

                    // A pricelist flagged as special offer never supplies PricelistSellingPrice,
                    // so that value comes from the next regular list in the chain.
                    if (!pricelist.IsSpecialOffer)
                    {
                        // This slot closes even when the price is zero. The block below closes it
                        // only for a positive price.
                        hasPricelistSellingPrice = true;
                        resultItem.PricelistSellingPrice = priceListItem.SellingPrice;
                        resultItem.PricelistSellingPriceWithoutVAT = priceListItem.SellingPriceWithoutVAT;
                    }

                    resultItem.Description = pricelist.Name;

                    if (resultItem.SellingPrice > 0)
                        hasSellingPrice = true;
                }

                // Reached when the selling price came from an earlier list, typically a special
                // offer, and this is the first regular list carrying the item.
                if (!hasPricelistSellingPrice && !pricelist.IsSpecialOffer)
                {
                    resultItem.PricelistSellingPrice = priceListItem.SellingPrice;
                    resultItem.PricelistSellingPriceWithoutVAT = priceListItem.SellingPriceWithoutVAT;
                    if (string.IsNullOrEmpty(resultItem.Description))
                        resultItem.Description = pricelist.Name;

                    if (resultItem.PricelistSellingPrice > 0)
                        hasPricelistSellingPrice = true;
                }

                // A zero discount still writes Discount and DiscountDescription but leaves the
                // slot open for a later list.
                if (!hasDiscount)
                {
                    resultItem.Discount = priceListItem.DiscountPercent;
                    resultItem.DiscountDescription = pricelist.Name;
                    if (resultItem.Discount > 0)
                        hasDiscount = true;
                }

                if (priceListItem.DiscountPercentToZero == true)
                {
                    resultItem.DiscountToZero = true;
                }

                // Overwritten by each list that carries the item, so it ends as the last list
                // visited before the break or the end of the chain.
                resultItem.Pricelist = new PriceListBaseDto
                {
                    Id = pricelist.Id,
                    Name = pricelist.Name
                };

                if (hasDiscount && hasSellingPrice && hasPricelistSellingPrice)
                    break;
            }

            // True only when some visited row had a positive discount.
            resultItem.HasDiscount = hasDiscount;
            result.Add((queryItem.ItemCode, queryItem.ForcedPriceList), resultItem);
        }

        return result;
    }

    /// <summary>
    /// Builds one pricelist per distinct forced pricelist id named by the query items, with only
    /// the codes of the items that name it. Ids with no cached pricelist are skipped, so those
    /// items fall through to the ordered chain. This method passes query.ForDay, while
    /// GetPricelistOrder passes today's date.
    /// </summary>
    private Dictionary<string, PriceListExt> GetForcedPricelists(GetPriceInfoQuery query)
    {
        var result = new Dictionary<string, PriceListExt>();

        foreach (var forcedPricelistGroup in query.Items.Where(w => !string.IsNullOrEmpty(w.ForcedPriceList)).GroupBy(g => g.ForcedPriceList))
        {
            var pricelist = DbQueryPriceList.FirstOrDefault(f => f.Id == forcedPricelistGroup.Key);
            if (pricelist == null)
                continue;

            var forcedPricelistItemCodes = forcedPricelistGroup.Select(s => s.ItemCode).ToHashSet(StringComparer.Ordinal);
            result[forcedPricelistGroup.Key!] = CreatePriceListExt(pricelist, false, forcedPricelistItemCodes, query.ForDay, forcedPricelistGroup.Key!);
        }

        return result;
    }

    /// <summary>
    /// Priority order: the query's forced pricelist, the legal person's pricelist when a
    /// special-offer id is set, the default pricelist, the loyalty card pricelist when enabled,
    /// then company special-offer branch, special-offer, the legal person's main, branch and
    /// regular pricelists. The second argument of each add is the special-offer flag. The same
    /// pricelist may appear twice, and the later copy only fills slots that are still open.
    /// </summary>
    private List<PriceListExt> GetPricelistOrder(GetPriceInfoQuery query, HashSet<string> itemCodes)
    {
        var PricelistOrder = new List<PriceListExt>();
        var forDate = DateTime.Today;

        // Ignores empty ids and ids with no cached pricelist, so any missing setting simply drops
        // out of the chain.
        void AddPricelistIfValid(string? pricelistId, bool isSpecialOffer)
        {
            if (string.IsNullOrEmpty(pricelistId))
                return;

            var pricelist = DbQueryPriceList.FirstOrDefault(f => f.Id == pricelistId);
            if (pricelist != null)
            {
                PricelistOrder.Add(CreatePriceListExt(pricelist, isSpecialOffer, itemCodes, forDate));
            }
        }

        if (!string.IsNullOrEmpty(query.ForcedPricelistId))
            AddPricelistIfValid(query.ForcedPricelistId, false);

        // Takes the first pricelist assignment row for the query's legal person, or null when none
        // exists.
        var LegalPrsonPricelistInfo = DbQueryLegalPerson
                .Where(w => w.LegalPersonId == query.LegalPersonId)
                .Select(s => new { s.MainPriceListId, s.SpecilOfferPriceListId })
                .FirstOrDefault();

        if (LegalPrsonPricelistInfo is not null && !string.IsNullOrEmpty(LegalPrsonPricelistInfo.SpecilOfferPriceListId))
        {
            PriceList? RaldarexPricelist = DbQueryPriceList.FirstOrDefault(f => f.Id == LegalPrsonPricelistInfo.SpecilOfferPriceListId);
            // The main pricelist is preferred. When its id is unknown, the special-offer pricelist
            // is used. Either way the entry is added as special offer, so it supplies price and
            // discount but not the pricelist price.
            PriceList? MainPricelist = DbQueryPriceList.FirstOrDefault(f => f.Id == LegalPrsonPricelistInfo.MainPriceListId) ?? RaldarexPricelist;
            if (MainPricelist != null)
                PricelistOrder.Add(CreatePriceListExt(MainPricelist, true, itemCodes, forDate));
        }

        AddPricelistIfValid(query.DefaultPricelistId, false);

        if (query.EnableLoyaltyCardPriceList)
            AddPricelistIfValid(CompanyInfo?.LoyaltyCardPriceList, false);

        AddPricelistIfValid(CompanyInfo?.SpecialOfferBranchPriceList, true);
        AddPricelistIfValid(CompanyInfo?.SpecialOfferPriceList, true);

        if (LegalPrsonPricelistInfo is not null && !string.IsNullOrEmpty(LegalPrsonPricelistInfo.MainPriceListId))
            AddPricelistIfValid(LegalPrsonPricelistInfo.MainPriceListId, true);

        AddPricelistIfValid(CompanyInfo?.BranchPriceList, true);
        AddPricelistIfValid(CompanyInfo?.RegularPriceList, false);

        // Drops any null entries CreatePriceListExt returned.
        PricelistOrder = [.. PricelistOrder.Where(s => s != null)];
        return PricelistOrder;
    }

    /// <summary>
    /// Builds one entry per distinct item code, with a zero discount until a rule fills it.
    /// DiscountMode 0 uses the Zenmerex group tables; any other value uses the Discount2 tables.
    /// </summary>
    public IEnumerable<DiscountInfoForItemDto> GetDiscount(GetDiscountQuery query, CancellationToken cancellationToken = default)
    {
        // Keys are the distinct item codes in query order. The first occurrence of a repeated code
        // sets the entry, and both modes build the dictionary the same way.
        Dictionary<string, DiscountInfoForItemDto> Result = [];

        if (query.DiscountMode == 0)
        {
            // ----------- cenik zenmerex ------------
            Result = query.Items.DistinctBy(item => item.ItemCode).ToDictionary(item => item.ItemCode, item => new DiscountInfoForItemDto { ItemCode = item.ItemCode });
            GetDiscountZenmerex(query, Result);
        }
        else
        {
            // ----------- cenik raldarex ------------
            Result = query.Items.DistinctBy(item => item.ItemCode).ToDictionary(item => item.ItemCode, item => new DiscountInfoForItemDto { ItemCode = item.ItemCode });
            GetDiscountRALDAREX(query, Result);
        }

        // A snapshot of the values, so later changes to the dictionary do not reach the caller.
        return [.. Result.Values];
    }

    public IEnumerable<SpecialOfferDiscountInfoForItemDto> GetSpecialOfferDiscount(GetSpecialOfferDiscountQuery query, CancellationToken cancellationToken = default)
    {
        // Starts empty. Only items matched by a special-offer rule get an entry, so callers must
        // treat a missing key as no offer.
        Dictionary<string, SpecialOfferDiscountInfoForItemDto> Result = [];

        GetSpecialOfferDiscountZenmerex(query, Result);

        return [.. Result.Values];
    }

    /// <summary>
    /// Returns false with an empty dictionary until the caches are loaded. Otherwise each distinct
    /// non-empty code maps to up to 9 selling prices, one per pricelist row, ordered by
    /// PriceListId. Dates are not checked. A code with no rows maps to an empty list.
    /// </summary>
    public bool TryGetSalePricesForItems(IEnumerable<string> itemCodes, out Dictionary<string, List<decimal?>> salePrices)
    {
        salePrices = new Dictionary<string, List<decimal?>>();

        // Read once into a local, so a reload that replaces the property during the loop does not
        // change the lookup in use.
        ILookup<string, PriceListItem>? pricelistItemsByItemLookup = DbQueryPricelistItemByItemLookup;
        if (!IsLoaded || pricelistItemsByItemLookup == null)
        {
            return false;
        }

        foreach (string itemCode in itemCodes.Where(s => !string.IsNullOrEmpty(s)).Distinct(StringComparer.Ordinal))
        {
            // Example: an item listed in pricelists "B", "A" and "C" yields the prices from A, B
            // and C in that order. A tenth pricelist is left out.
            salePrices[itemCode] = pricelistItemsByItemLookup[itemCode]
                .OrderBy(p => p.PriceListId, StringComparer.Ordinal)
                .Take(9)
                .Select(p => p.SellingPrice)
                .ToList();
        }

        return true;
    }

    /// <summary>
    /// Discount2 rules apply by legal-person discount group and item discount group. For each query
    /// item found in the item cache, the newest rule whose quantity threshold the item reaches is
    /// used. Items absent from the cache or without a matching rule keep their zero, not-found
    /// entry.
    /// </summary>
    private void GetDiscountRALDAREX(GetDiscountQuery query, Dictionary<string, DiscountInfoForItemDto> Result)
    {
        // A missing id or unknown legal person leaves GroupDiscount unset, and the empty string
        // then selects only rules stored with an empty DiscountLegalPerson.
        LegalPersonSearchDto? legalPerson = null;
        if (!string.IsNullOrEmpty(query.LegalPersonId))
            legalPerson = LegalPersonService.GetLocalLegalPerson(f => f.Id.Equals(query.LegalPersonId)).FirstOrDefault();

        // ceniky imaju min kolicinu za koju se dobiva popust
        var queryItems = DbQueryItem
            .Join(query.Items, f => f.Id, q => q.ItemCode, (f, q) => new { Item = f, Quantity = q.Quantity, q.ItemCode })
            .ToList();

        // Restricted once to the legal person's group, so the per-item search below only compares
        // item groups and quantities.
        var dbCenikRALDAREX = DbQueryDiscount2
            .Where(w => w.DiscountLegalPerson == (legalPerson?.GroupDiscount ?? string.Empty))
            .ToList();

        // Query items repeating a code each produce a row, and the last one with a matching rule
        // sets the entry.
        foreach (var item in queryItems)
        {
            // A rule matches when its DiscountItem equals any of the item's five discount groups
            // and the quantity reaches its threshold. The newest DateFrom wins, with the higher
            // threshold breaking ties. Example: thresholds 1 and 10 on the same date give the 10
            // rule for quantity 12 and the 1 rule for quantity 5.
            var cenikItem = dbCenikRALDAREX
                .Where(w => w.DiscountItem == item.Item.DiscountGroup1 ||
                                w.DiscountItem == item.Item.DiscountGroup2 ||
                                w.DiscountItem == item.Item.DiscountGroup3 ||
                                w.DiscountItem == item.Item.DiscountGroup4 ||
                                w.DiscountItem == item.Item.DiscountGroup5)

                .Where(w => item.Quantity >= w.ThresholdQuantity)
                .OrderByDescending(o => o.DateFrom)
                .ThenByDescending(o => o.ThresholdQuantity)
                .FirstOrDefault();

            if (cenikItem != null)
            {
                // Converts the percent to a factor and back, so the stored discount equals the
                // rule's percent. Example: 15 gives 1.15, and then (1.15 - 1) * 100 = 15. A null
                // percent gives 0, which is still marked as found.
                decimal pretpopust = ((cenikItem.DiscountPercent ?? 0) / 100) + 1;
                if (query.DiscountMode == 0 && Result.TryGetValue(item.Item.Id, out DiscountInfoForItemDto? discountInfoForItem))
                {
                    discountInfoForItem.Discount = (pretpopust - 1) * 100;
                    discountInfoForItem.DiscountFound = true;
                }
                else if (Result.TryGetValue(item.ItemCode, out discountInfoForItem))
                {
                    discountInfoForItem.Discount = (pretpopust - 1) * 100;
                    discountInfoForItem.DiscountFound = true;
                }
            }
        }
    }


    /// <summary>
    /// Matches code-table rules from groups that are not special offers and are in date today.
    /// Rules are tried in tiers A to E. The first tier with a match decides, and within a tier the
    /// highest DiscountPercent wins.
    /// </summary>
    private void GetDiscountZenmerex(GetDiscountQuery query, Dictionary<string, DiscountInfoForItemDto> Result)
    {
        // Pads the caller's query object in place, so the caller sees the padded id afterwards. An
        // id already at or above the width is unchanged.
        if (!string.IsNullOrEmpty(query.LegalPersonId))
            query.LegalPersonId = query.LegalPersonId.PadLeft(MaxLenLegalPeson, '0');

        // Null group dates mean open bounds. An empty LegalPersonFrom or LegalPersonTo leaves that
        // side open. When the query has no legal person, string.Compare ranks null below any text,
        // so only rules without a lower legal-person bound pass.
        var dbCenikGRPCenik = DbQueryDiscountGroup
            .Where(w => !w.SpecialOffer &&
                            (w.DateFrom == null || w.DateFrom <= DateTime.Today) &&
                            (w.DateTo == null || w.DateTo >= DateTime.Today))
            .Join(DbQueryDiscount, cenikGrp => cenikGrp.Id, cenik => cenik.GroupId, (cenikGrp, cenik) => new { cenikGrp, cenik })
            .Where(a => (string.IsNullOrEmpty(a.cenik.LegalPersonFrom) || string.Compare(a.cenik.LegalPersonFrom, query.LegalPersonId) <= 0) &&
                           (string.IsNullOrEmpty(a.cenik.LegalPersonTo) || !(string.Compare(a.cenik.LegalPersonTo, query.LegalPersonId) < 0)))
            .Select(a => new { a.cenikGrp, a.cenik })
            .ToList();

        // Iterates the item classification rows of the queried items; queried items without such a
        // row keep a zero discount. Several rows for one item each run the tiers, and the last
        // match overwrites. Result already holds every queried code, so the indexer writes below
        // find their entries.
        foreach (ItemDiscount item in DbQueryItemDiscount.Where(w => query.Items.Select(s => s.ItemCode).Contains(w.ItemId)))
        {
            // A. Preferencijalni artikli
            var cenikItem = dbCenikGRPCenik
                .Where(w => HasDiscountRange(w.cenik.ItemFrom, w.cenik.ItemTo) && MatchesDiscountRanges(w.cenik, item))
                .OrderByDescending(o => o.cenik.DiscountPercent)
                .FirstOrDefault();

            if (cenikItem is not null)
            {
                // The group name is used as the description. When it is empty, a localized by-item
                // text is used instead.
                Result[item.ItemId].Discount = cenikItem.cenik.DiscountPercent;
                string cenikImeGrpCenika = "";
                if (!(cenikItem.cenikGrp is null))
                    cenikImeGrpCenika = cenikItem.cenikGrp.Name;

                if (string.IsNullOrEmpty(cenikImeGrpCenika))
                    Result[item.ItemId].Description = Loc.GetPricelistServiceDiscountByItem();
                else
                    Result[item.ItemId].Description = cenikImeGrpCenika;

                Result[item.ItemId].DiscountFound = true;
                continue;
            }

            // B. Prva grupa artikla + prva grupa brenda
            cenikItem = dbCenikGRPCenik
                .Where(w => HasDiscountRange(w.cenik.GroupFrom, w.cenik.GroupTo) &&
                            HasDiscountRange(w.cenik.BrandGroupFrom, w.cenik.BrandGroupTo) &&
                            MatchesDiscountRanges(w.cenik, item))
                .OrderByDescending(o => o.cenik.DiscountPercent)
                .FirstOrDefault();

            if (cenikItem is not null)
            {
                Result[item.ItemId].Discount = cenikItem.cenik.DiscountPercent;
                Result[item.ItemId].Description = Loc.GetPricelistServiceDiscountByGroupAndBrandGroup();
                Result[item.ItemId].DiscountFound = true;
                continue;
            }

            // C. Prva grupa artikla
            cenikItem = dbCenikGRPCenik
                .Where(w => HasDiscountRange(w.cenik.GroupFrom, w.cenik.GroupTo) &&
                            !HasDiscountRange(w.cenik.BrandGroupFrom, w.cenik.BrandGroupTo) &&
                            MatchesDiscountRanges(w.cenik, item))
                .OrderByDescending(o => o.cenik.DiscountPercent)
                .FirstOrDefault();

            if (cenikItem is not null)
            {
                Result[item.ItemId].Discount = cenikItem.cenik.DiscountPercent;
                Result[item.ItemId].Description = Loc.GetPricelistServiceDiscountByGroup();
                Result[item.ItemId].DiscountFound = true;
                continue;
            }

            // D. Prva grupa brenda
            cenikItem = dbCenikGRPCenik
                .Where(w => HasDiscountRange(w.cenik.BrandGroupFrom, w.cenik.BrandGroupTo) &&
                            !HasDiscountRange(w.cenik.GroupFrom, w.cenik.GroupTo) &&
                            MatchesDiscountRanges(w.cenik, item))
                .OrderByDescending(o => o.cenik.DiscountPercent)
                .FirstOrDefault();

            if (cenikItem is not null)
            {
                Result[item.ItemId].Discount = cenikItem.cenik.DiscountPercent;
                Result[item.ItemId].Description = Loc.GetPricelistServiceDiscountByBrandGroup();
                Result[item.ItemId].DiscountFound = true;
                continue;
            }

            // E. Prva supergrupa artikla
            cenikItem = dbCenikGRPCenik
                .Where(w => HasDiscountRange(w.cenik.SuperGroupFrom, w.cenik.SuperGroupTo) && MatchesDiscountRanges(w.cenik, item))
                .OrderByDescending(o => o.cenik.DiscountPercent)
                .FirstOrDefault();

            if (cenikItem is not null)
            {
                Result[item.ItemId].Discount = cenikItem.cenik.DiscountPercent;
                Result[item.ItemId].Description = Loc.GetPricelistServiceDiscountBySuperGroup();
                Result[item.ItemId].DiscountFound = true;
            }
        }
    }

    /// <summary>
    /// Every range set on the rule must contain the item's matching value, and unset ranges impose
    /// nothing. Example: GroupFrom "100" and GroupTo "199" with no other range match GroupId "150"
    /// but not "200".
    /// </summary>
    private static bool MatchesDiscountRanges(Discount discount, ItemDiscount item)
    {
        return MatchesOptionalDiscountRange(item.ItemId, discount.ItemFrom, discount.ItemTo) &&
               MatchesOptionalDiscountRange(item.GroupId, discount.GroupFrom, discount.GroupTo) &&
               MatchesOptionalDiscountRange(item.BrandGroupId, discount.BrandGroupFrom, discount.BrandGroupTo) &&
               MatchesOptionalDiscountRange(item.SuperGroupId, discount.SuperGroupFrom, discount.SuperGroupTo);
    }

    /// <summary>
    /// A range with only one bound set counts as unset, so it never excludes an item.
    /// </summary>
    private static bool MatchesOptionalDiscountRange(string? value, string? from, string? to)
    {
        return !HasDiscountRange(from, to) || MatchesDiscountRange(value, from, to);
    }

    private static bool HasDiscountRange(string? from, string? to)
    {
        return !string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to);
    }

    /// <summary>
    /// Inclusive text comparison on both ends, not numeric. Example: value "9" against "10".."20"
    /// passes the lower bound but fails the upper, because "9" sorts after "20". A null value fails
    /// any set range, since null sorts below every string.
    /// </summary>
    private static bool MatchesDiscountRange(string? value, string? from, string? to)
    {
        return string.Compare(from, value) <= 0 && !(string.Compare(to, value) < 0);
    }

    /// <summary>
    /// Finds special-offer rules by item range only and records the offer's flags and price segment
    /// per item. Each matched item is then priced through GetPrices, with its price segment as the
    /// forced pricelist.
    /// </summary>
    private void GetSpecialOfferDiscountZenmerex(GetSpecialOfferDiscountQuery query, Dictionary<string, SpecialOfferDiscountInfoForItemDto> Result)
    {
        // Same in-place padding as in GetDiscountZenmerex, with the same effect on the caller's
        // query object.
        if (!string.IsNullOrEmpty(query.LegalPersonId))
            query.LegalPersonId = query.LegalPersonId.PadLeft(MaxLenLegalPeson, '0');

        var dbCenikGRPCenik = DbQueryDiscountGroup
            .Where(w => w.SpecialOffer &&
                            (w.DateFrom == null || w.DateFrom <= DateTime.Today) &&
                            (w.DateTo == null || w.DateTo >= DateTime.Today))
            .Join(DbQueryDiscount, cenikGrp => cenikGrp.Id, cenik => cenik.GroupId, (cenikGrp, cenik) => new { cenikGrp, cenik })
            .Where(a => (string.IsNullOrEmpty(a.cenik.LegalPersonFrom) || string.Compare(a.cenik.LegalPersonFrom, query.LegalPersonId) <= 0) &&
                           (string.IsNullOrEmpty(a.cenik.LegalPersonTo) || !(string.Compare(a.cenik.LegalPersonTo, query.LegalPersonId) < 0)))
            .ToList();

        // Only query items whose code equals some Discount row's ItemFrom are examined. Each such
        // row adds one pass for that item, and every pass rewrites the same entry.
        foreach (var item in query.Items
                    .Join(DbQueryDiscount, qItem => qItem.ItemCode, d => d.ItemFrom, (qItem, d) => new { qItem, d })
                    .Select(j => new { ItemId = j.d.ItemFrom, Quantity = j.qItem.Quantity }))
        {
            // A. Preferencijalni artikli
            var cenikItem = dbCenikGRPCenik
                .Where(w => !string.IsNullOrEmpty(w.cenik.ItemFrom) && !string.IsNullOrEmpty(w.cenik.ItemTo) &&
                            string.Compare(w.cenik.ItemFrom, item.ItemId) <= 0 &&
                            !(string.Compare(w.cenik.ItemTo, item.ItemId) < 0))
                .OrderByDescending(o => o.cenik.DiscountPercent)
                .FirstOrDefault();

            if (cenikItem is not null)
            {
                // Reuses the entry from an earlier pass over the same item, so Result holds one
                // entry per code.
                if (!Result.TryGetValue(item.ItemId, out SpecialOfferDiscountInfoForItemDto? soItemDto))
                {
                    soItemDto = new SpecialOfferDiscountInfoForItemDto { ItemCode = item.ItemId };
                    Result.Add(item.ItemId, soItemDto);
                }

                soItemDto.Discount = cenikItem.cenik.DiscountPercent;
                soItemDto.DiableManualItemDiscount = cenikItem.cenikGrp.DiableManualItemDiscount;
                soItemDto.IgnoreIfNormalPriceIsBetter = cenikItem.cenikGrp.IgrnoreIfNormalPriceIsBetter;
                soItemDto.PriceFromLegalPersonPricelistIsValid = cenikItem.cenikGrp.PriceFromLegalPersonPricelistIsValid;
                soItemDto.DiscountFromLegalPersonPricelistIsValid = cenikItem.cenikGrp.DiscountFromLegalPersonPricelistIsValid;
                soItemDto.PriceSegmentId = cenikItem.cenikGrp.PriceSegmentId;

                // The segment is set both as the chain's forced pricelist and as the item's forced
                // pricelist. With no legal person or default pricelist, the chain holds only that
                // segment and the company pricelists.
                var itemPriceInfoQuery = new GetPriceInfoQuery
                {
                    ForcedPricelistId = soItemDto.PriceSegmentId,
                    Items = [new ItemInfo { ForcedPriceList = soItemDto.PriceSegmentId, ItemCode = soItemDto.ItemCode, Quantity = item.Quantity }]
                };

                // PriceInfo stays null when GetPrices returns no entry, for example when no
                // pricelist in the chain exists.
                if (GetPrices(itemPriceInfoQuery).TryGetValue((item.ItemId, soItemDto.PriceSegmentId), out PriceInfoForItemDto? priceInfoForItemDto))
                    soItemDto.PriceInfo = priceInfoForItemDto;

                string cenikImeGrpCenika = string.Empty;
                if (cenikItem.cenikGrp is not null)
                    cenikImeGrpCenika = cenikItem.cenikGrp.Name;

                if (string.IsNullOrEmpty(cenikImeGrpCenika))
                    soItemDto.Description = Loc.GetPricelistServiceSpecialOfferByItem();
                else
                    soItemDto.Description = cenikImeGrpCenika;
            }
        }
    }

    /// <summary>
    /// Streams price segments straight from the database rather than the cache.
    /// EnumeratorCancellation passes a token given through WithCancellation into the query, and the
    /// context is disposed when enumeration ends or stops early.
    /// </summary>
    public async IAsyncEnumerable<PriceSegmentDto> GetPriceSegments(GetPriceSegmentsQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        await foreach (var item in dbContext.PriceSegment.AsAsyncEnumerable().WithCancellation(cancellationToken))
        {
            yield return Mapper.Map<PriceSegmentDto>(item);
        }
    }

    public IEnumerable<PriceAndDiscountInfoForItemDto> GetPricesAndDiscounts(GetPriceAndDiscountInfoQuery query, CancellationToken cancellationToken = default)
    {
        // With set = 100, row - Discount / set is the factor left after the current discount.
        // Example: discount 10 gives 1 - 0.1 = 0.9.
        int row = 1;
        int set = 100;
        List<PriceAndDiscountInfoForItemDto> Result = [];
        // Prices, code-table discounts and special offers are all computed for the full item list
        // before the per-item merge.
        Dictionary<(string ItemCode, string ForcedPriceList), PriceInfoForItemDto> priceInfo = GetPrices(new GetPriceInfoQuery()
        {
            Items = query.Items,
            LegalPersonId = query.LegalPersonId,
            DefaultPricelistId = query.DefaultPricelistId,
            ForcedPricelistId = query.ForcedPricelistId,
            EnableLoyaltyCardPriceList = query.EnableLoyaltyCardPriceList
        }, cancellationToken);
        IEnumerable<DiscountInfoForItemDto> discountInfo = GetDiscount(new GetDiscountQuery()
        {
            Items = query.Items,
            LegalPersonId = query.LegalPersonId,
            DiscountMode = query.DiscountMode
        }, cancellationToken);

        // Both modes key by ItemCode. GetDiscount already returns distinct codes, so ToDictionary
        // meets no duplicates.
        Dictionary<string, DiscountInfoForItemDto> DiscountInfoForItems = [];
        if (query.DiscountMode == 0)
        {
            DiscountInfoForItems = discountInfo.ToDictionary(w => w.ItemCode);
        }
        else
        {
            DiscountInfoForItems = discountInfo.ToDictionary(w => w.ItemCode);
        }

        IEnumerable<SpecialOfferDiscountInfoForItemDto> discountInfoRALDAREX = GetSpecialOfferDiscount(new GetSpecialOfferDiscountQuery { Items = query.Items, LegalPersonId = query.LegalPersonId }, cancellationToken);
        Dictionary<string, SpecialOfferDiscountInfoForItemDto> DiscountInfoRALDAREXForItems = discountInfoRALDAREX.ToDictionary(w => w.ItemCode);
        DiscountInfoForItemDto? discountInfoForItem;
        PriceInfoForItemDto? priceInfoForItem;
        SpecialOfferDiscountInfoForItemDto? discountInfoRaldarexForItem;

        // The two branches run the same per-item merge, so a change to one must be copied to the
        // other. Later steps override earlier ones: code-table discount, then pricelist price and
        // discount, then the special offer.
        if (query.DiscountMode == 0)
        {
            foreach (var item in query.Items)
            {
                PriceAndDiscountInfoForItemDto ResultItem = new PriceAndDiscountInfoForItemDto();
                ResultItem.ItemCode = item.ItemCode;
                ResultItem.SellingPrice = 0;
                ResultItem.PricelistSellingPrice = 0;
                ResultItem.SellingPriceWithoutVAT = 0;
                ResultItem.PricelistSellingPriceWithoutVAT = 0;
                ResultItem.ForcedPriceList = item.ForcedPriceList;
                ResultItem.Discount = 0;

                // zenmerex ceniki
                if (DiscountInfoForItems.TryGetValue(item.ItemCode, out discountInfoForItem) &&
                    discountInfoForItem.Discount > 0)
                {
                    ResultItem.Discount = discountInfoForItem.Discount;
                    ResultItem.DiscountDescription = discountInfoForItem.Description;
                }

                // cjenik
                if (priceInfo.TryGetValue((item.ItemCode, item.ForcedPriceList), out priceInfoForItem))
                {
                    priceInfoForItem = priceInfo[(item.ItemCode, item.ForcedPriceList)];
                    // Prices are copied only when positive, so a zero selling price from GetPrices
                    // leaves all four price fields at zero.
                    if (priceInfoForItem.SellingPrice > 0)
                    {
                        ResultItem.SellingPrice = priceInfoForItem.SellingPrice;
                        ResultItem.PricelistSellingPrice = priceInfoForItem.PricelistSellingPrice;
                        ResultItem.SellingPriceWithoutVAT = priceInfoForItem.SellingPriceWithoutVAT;
                        ResultItem.PricelistSellingPriceWithoutVAT = priceInfoForItem.PricelistSellingPriceWithoutVAT;
                        ResultItem.PriceDescription = priceInfoForItem.Description;
                    }

                    // The pricelist discount replaces the code-table discount when it is non-zero
                    // or forces zero, unless PricelistWithPriority gives the code table
                    // precedence. When TryGetValue above failed, discountInfoForItem is null here.
                    if ((priceInfoForItem.DiscountToZero || (priceInfoForItem.Discount ?? 0) != 0) && (PricelistWithPriority(discountInfoForItem, priceInfoForItem, query)))
                    {
                        ResultItem.Discount = priceInfoForItem.Discount;
                        if (!string.IsNullOrEmpty(priceInfoForItem.DiscountDescription))
                            ResultItem.DiscountDescription = priceInfoForItem.DiscountDescription;

                        // tu je potencijalno mjesto gdje cjenik nastalo nasljedovanjem forsirati postotak na 0 zato je nule 100% nece se zamijeniti kod maloprodaje (GetCjenikDiscountFromQuery)
                        if (priceInfoForItem.DiscountToZero)
                        {
                            ResultItem.Discount = 0;
                            ResultItem.DiscountDescription = Loc.GetPricelistServicePricelistForcesDiscountToZero();
                        }
                    }
                    // Copied even when the discount above was not applied, so callers see the
                    // pricelist's DiscountToZero flag regardless of priority.
                    ResultItem.DiscountToZero = priceInfoForItem.DiscountToZero;
                }

                // popust na robu
                if (DiscountInfoRALDAREXForItems.TryGetValue(ResultItem.ItemCode, out discountInfoRaldarexForItem))
                {
                    // The offer's price segment replaces the item's forced pricelist, and that
                    // changed key is what the duplicate check below compares.
                    ResultItem.ForcedPriceList = discountInfoRaldarexForItem.PriceSegmentId;
                    if (discountInfoRaldarexForItem.PriceInfo is not null)
                    {
                        ResultItem.PricelistSellingPrice = discountInfoRaldarexForItem.PriceInfo.SellingPrice;
                        ResultItem.SellingPrice = discountInfoRaldarexForItem.PriceInfo.SellingPrice;
                        ResultItem.PricelistSellingPriceWithoutVAT = discountInfoRaldarexForItem.PriceInfo.SellingPriceWithoutVAT;
                        ResultItem.SellingPriceWithoutVAT = discountInfoRaldarexForItem.PriceInfo.SellingPriceWithoutVAT;
                        ResultItem.Pricelist = discountInfoRaldarexForItem.PriceInfo.Pricelist;
                        ResultItem.PricelistDiscount = discountInfoRaldarexForItem.PriceInfo.PricelistDiscount;
                    }

                    // Net price under the discount chosen so far, taken before any price reset
                    // below. Example: price 100 with discount 10 gives 90.
                    decimal? dontCountProfit = ResultItem.SellingPrice * (row - (ResultItem.Discount / set));
                    if (!discountInfoRaldarexForItem.PriceFromLegalPersonPricelistIsValid)
                    {
                        ResultItem.SellingPrice = ResultItem.PricelistSellingPrice;
                        ResultItem.SellingPriceWithoutVAT = ResultItem.PricelistSellingPriceWithoutVAT;
                    }

                    // Neither flag set: the offer discount always applies. Otherwise, when
                    // IgnoreIfNormalPriceIsBetter is false, it applies. When that flag is true, it
                    // applies only if it yields a lower net price. Example: with dontCountProfit
                    // 90, an offer of 15% on 100 gives 85 and is taken, while 5% gives 95 and the
                    // earlier discount stays.
                    if (!discountInfoRaldarexForItem.DiscountFromLegalPersonPricelistIsValid && !discountInfoRaldarexForItem.IgnoreIfNormalPriceIsBetter)
                    {
                        ResultItem.Discount = discountInfoRaldarexForItem.Discount;
                        ResultItem.DiscountDescription = discountInfoRaldarexForItem.Description;
                    }
                    else if ((!discountInfoRaldarexForItem.IgnoreIfNormalPriceIsBetter || ResultItem.SellingPrice * (1 - (discountInfoRaldarexForItem.Discount / 100)) < dontCountProfit) &&
                        (discountInfoRaldarexForItem.DiscountFromLegalPersonPricelistIsValid || discountInfoRaldarexForItem.IgnoreIfNormalPriceIsBetter))
                    {
                        ResultItem.Discount = discountInfoRaldarexForItem.Discount;
                        ResultItem.DiscountDescription = discountInfoRaldarexForItem.Description;
                    }

                    ResultItem.DisableManualItemDiscount = discountInfoRaldarexForItem.DiableManualItemDiscount;

                    ResultItem.SpecialOffer = true;
                }

                // Keeps the first result for each (ItemCode, ForcedPriceList) pair; later items
                // mapping to the same pair are dropped.
                if (Result.FirstOrDefault(f => f.ItemCode.Equals(ResultItem.ItemCode) && f.ForcedPriceList.Equals(ResultItem.ForcedPriceList)) == null)
                    Result.Add(ResultItem);
            }
        }
        else
        {
            // robno a ne po artiklu
            foreach (var item in query.Items)
            {
                PriceAndDiscountInfoForItemDto ResultItem = new PriceAndDiscountInfoForItemDto();
                ResultItem.ItemCode = item.ItemCode;
                ResultItem.SellingPrice = 0;
                ResultItem.PricelistSellingPrice = 0;
                ResultItem.SellingPriceWithoutVAT = 0;
                ResultItem.PricelistSellingPriceWithoutVAT = 0;
                ResultItem.ForcedPriceList = item.ForcedPriceList;
                ResultItem.Discount = 0;

                // zenmerex ceniki
                if (DiscountInfoForItems.TryGetValue(item.ItemCode, out discountInfoForItem) &&
                    discountInfoForItem.Discount > 0)
                {
                    ResultItem.Discount = discountInfoForItem.Discount;
                    ResultItem.DiscountDescription = discountInfoForItem.Description;
                }

                // cjenik
                if (priceInfo.TryGetValue((item.ItemCode, item.ForcedPriceList), out priceInfoForItem))
                {
                    priceInfoForItem = priceInfo[(item.ItemCode, item.ForcedPriceList)];
                    if (priceInfoForItem.SellingPrice > 0)
                    {
                        ResultItem.SellingPrice = priceInfoForItem.SellingPrice;
                        ResultItem.PricelistSellingPrice = priceInfoForItem.PricelistSellingPrice;
                        ResultItem.SellingPriceWithoutVAT = priceInfoForItem.SellingPriceWithoutVAT;
                        ResultItem.PricelistSellingPriceWithoutVAT = priceInfoForItem.PricelistSellingPriceWithoutVAT;
                        ResultItem.PriceDescription = priceInfoForItem.Description;
                    }

                    if ((priceInfoForItem.DiscountToZero || (priceInfoForItem.Discount ?? 0) != 0) && PricelistWithPriority(discountInfoForItem, priceInfoForItem, query))
                    {
                        ResultItem.Discount = priceInfoForItem.Discount;
                        if (!string.IsNullOrEmpty(priceInfoForItem.DiscountDescription))
                            ResultItem.DiscountDescription = priceInfoForItem.DiscountDescription;

                        // tu je potencijalno mjesto gdje cjenik nastalo nasljedovanjem forsirati postotak na 0 zato je nule 100% nece se zamijeniti kod maloprodaje (GetCjenikDiscountFromQuery)
                        if (priceInfoForItem.DiscountToZero)
                        {
                            ResultItem.Discount = 0;
                            ResultItem.DiscountDescription = Loc.GetPricelistServicePricelistForcesDiscountToZero();
                        }
                    }
                    ResultItem.DiscountToZero = priceInfoForItem.DiscountToZero;
                }

                // popust na robu
                if (DiscountInfoRALDAREXForItems.TryGetValue(ResultItem.ItemCode, out discountInfoRaldarexForItem))
                {
                    ResultItem.ForcedPriceList = discountInfoRaldarexForItem.PriceSegmentId;
                    if (discountInfoRaldarexForItem.PriceInfo is not null)
                    {
                        ResultItem.PricelistSellingPrice = discountInfoRaldarexForItem.PriceInfo.SellingPrice;
                        ResultItem.SellingPrice = discountInfoRaldarexForItem.PriceInfo.SellingPrice;
                        ResultItem.PricelistSellingPriceWithoutVAT = discountInfoRaldarexForItem.PriceInfo.SellingPriceWithoutVAT;
                        ResultItem.SellingPriceWithoutVAT = discountInfoRaldarexForItem.PriceInfo.SellingPriceWithoutVAT;
                        ResultItem.Pricelist = discountInfoRaldarexForItem.PriceInfo.Pricelist;
                        ResultItem.PricelistDiscount = discountInfoRaldarexForItem.PriceInfo.PricelistDiscount;
                    }

                    decimal? dontCountProfit = ResultItem.SellingPrice * (row - (ResultItem.Discount / set));
                    if (!discountInfoRaldarexForItem.PriceFromLegalPersonPricelistIsValid)
                    {
                        ResultItem.SellingPrice = ResultItem.PricelistSellingPrice;
                        ResultItem.SellingPriceWithoutVAT = ResultItem.PricelistSellingPriceWithoutVAT;
                    }

                    if (!discountInfoRaldarexForItem.DiscountFromLegalPersonPricelistIsValid && !discountInfoRaldarexForItem.IgnoreIfNormalPriceIsBetter)
                    {
                        ResultItem.Discount = discountInfoRaldarexForItem.Discount;
                        ResultItem.DiscountDescription = discountInfoRaldarexForItem.Description;
                    }
                    else if ((!discountInfoRaldarexForItem.IgnoreIfNormalPriceIsBetter || ResultItem.SellingPrice * (1 - (discountInfoRaldarexForItem.Discount / 100)) < dontCountProfit) &&
                        (discountInfoRaldarexForItem.DiscountFromLegalPersonPricelistIsValid || discountInfoRaldarexForItem.IgnoreIfNormalPriceIsBetter))
                    {
                        ResultItem.Discount = discountInfoRaldarexForItem.Discount;
                        ResultItem.DiscountDescription = discountInfoRaldarexForItem.Description;
                    }

                    ResultItem.DisableManualItemDiscount = discountInfoRaldarexForItem.DiableManualItemDiscount;

                    ResultItem.SpecialOffer = true;
                }

                if (Result.FirstOrDefault(f => f.ItemCode.Equals(ResultItem.ItemCode) && f.ForcedPriceList.Equals(ResultItem.ForcedPriceList)) == null)
                    Result.Add(ResultItem);
            }
        }
        return Result;
    }

    /// <summary>
    /// With PreferDiscountsFromCodeTable set, the pricelist discount wins only when the code table
    /// found none, a missing entry included. Without that flag the pricelist discount always wins.
    /// </summary>
    private static bool PricelistWithPriority(DiscountInfoForItemDto? discountInfoForItem, PriceInfoForItemDto priceInfoForItem, GetPriceAndDiscountInfoQuery query)
    {
        if (query.PreferDiscountsFromCodeTable)
            return discountInfoForItem?.DiscountFound != true;

        return true;
    }
}
