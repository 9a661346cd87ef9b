/*
 * Builds and pages the item list shown in the register's item grid. Initialize filters the cached
 * catalogue by tile group, search text and item type into ItemsToShow. The grid then calls
 * ReadItems for each page, which prices the page at once and starts a background inventory load.
 * When that load completes on the main thread, its page is cached and the grid rebinds, so the
 * next ReadItems call for the same ids returns rows with stock. A version counter lets only the
 * newest load update the cache.
 */
using System.Collections.ObjectModel;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Model.HTiles;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.ItemSearch;
using Telerik.Blazor.Components;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Maui.ApplicationModel;
using System.Text.RegularExpressions;
using miteRen.Common.Models.TileSchemas;
using RegisterDataGridItem = miteRen.Presentation.Client.Model.Register.RegisterDataGridItem;

namespace miteRen.Presentation.Client.Model.DataGridItems;

public class DataGridItemsViewModel<T, TItem, H>(IPosAppContext posContext, IMediator mediator, IInventoryService inventoryService, IPricelistService pricelistService, ClientLocalizer loc, CommonLocalizer commonLoc, ILogger logger)
  where T : DocumentHeadDto
  where TItem : DocumentItemDto
  where H : RegisterHeaderViewModel<T>
{
  private readonly ClientLocalizer Loc = loc;
  private readonly CommonLocalizer CommonLoc = commonLoc;
  private readonly ILogger Logger = logger;
  public int RowHeight { get; set; }
  public int PageSize { get; set; } = 20;
  public RegisterBaseItemViewModel<T, TItem, H> ViewModel { get; private set; }
  public HTileItem LastHTileItem { get; set; }
  public TileSchemaDefinition LastTileSchema { get; set; }
  public ObservableCollection<RegisterDataGridItem> ItemsToShow { get; set; } = [];
  public string SearchQuery { get; set; }
  public IMediator Mediator { get; set; } = mediator;
  public TelerikGrid<RegisterDataGridItem> Grid { get; set; }
  public IPosAppContext PosContext { get; } = posContext;
  public string PriceSegmentId { get; set; }
  public LegalPersonDto LegalPerson { get; set; }
  public bool IsInventoryLoading { get; set; }
  private IInventoryService InventoryService { get; } = inventoryService;

  /// <summary>
  /// Page rows whose inventory load has finished. ReadItems returns them once IsInventoryLoading is
  /// false and the page ids are unchanged.
  /// </summary>
  private List<RegisterDataGridItem> CachedItems { get; set; } = [];
  /// <summary>
  /// Item ids of the page last handed to the grid, in order. A different sequence means a new page
  /// or filter and starts a fresh inventory load.
  /// </summary>
  private List<string> lastLoadedItemIds = [];

  /// <summary>
  /// Incremented for each inventory load that starts. A finishing load applies its results only if
  /// its number is still current, so a slow load for an old page cannot overwrite a newer one.
  /// </summary>
  private long inventoryLoadVersion = 0;

  public void ReadItems(GridReadEventArgs args, bool disallowAdvance = true, bool disallowVoucher = true)
  {
      // Pages are one-based: page 3 with size 20 gives skip 40. Negative sizes and page 0 are
      // clamped, so skip never drops below zero.
      var pageSize = Math.Max(args.Request.PageSize, 0);
      var skip = pageSize * Math.Max(args.Request.Page - 1, 0);

      var pagedItems = GetPagedItems(skip, pageSize, out var total);
      // Prices are applied on every read, so rows show prices even while inventory is still
      // loading.
      ApplyPrices(pagedItems);

      var newIds = GetCurrentItemIds(pagedItems);

      // New page — show loading on all rows and load inventory in the background
      if (!newIds.SequenceEqual(lastLoadedItemIds))
      {
        // The rows are returned at once without stock. The load below runs fire-and-forget and
        // fills the stock in later.
        args.Data = pagedItems;
        args.Total = total;
        lastLoadedItemIds = newIds;
        IsInventoryLoading = true;
        var version = Interlocked.Increment(ref inventoryLoadVersion);
        var inventoryItemIds = GetInventoryItemIds();
        // The inventory ids cover every inventoriable item in ItemsToShow, not only this page.
        // Skip and pageSize are passed on to the query.
        _ = LoadInventoryAndRefreshAsync(pagedItems, inventoryItemIds, skip, pageSize, version);
        return;
      }

      // Same page — keep loading indicator until inventory finishes, then show actual inventory
      args.Data = IsInventoryLoading ? pagedItems : CachedItems;
      args.Total = total;
  }

  public void Initialize(RegisterBaseItemViewModel<T, TItem, H> viewModel, HTileItem tileItem, bool disallowAdvance = true, bool disallowVoucher = true)
  {
      ViewModel = viewModel;
      var tileSchema = ViewModel.CodeTableCacheService.TileSchema;
      // Without a tile schema the method stops before clearing ItemsToShow, so the previous list
      // and tile stay in place.
      if (tileSchema is null)
      {
        return;
      }

      LastHTileItem = tileItem;
      LastTileSchema = tileSchema;
      ItemsToShow.Clear();
      InitializeSearchState();
      // A null tile leaves an empty list once the search state has been rebuilt.
      if (tileItem is null)
      {
        return;
      }

      Logger.AddToLog("ItemSearch", $"Query: {SearchQuery}", LogType.Debug);

      // Id "-1" selects every cached item. Any other id is resolved through its tile schema group.
      var tileItems = tileItem.Id switch
      {
        "-1" => ViewModel.CodeTableCacheService.Items,
        _ => GetTileGroupItems(tileSchema, tileItem.Id)
      };

      // Exact matches on codes or EAN take precedence. If any exist, the free-text MatchesSearch
      // filter is not applied.
      if (exactSearchItemIds.Count > 0)
      {
        tileItems = tileItems
          .Where(item => exactSearchItemIds.Contains(item.Id));
      }
      else
      {
        tileItems = tileItems
          .Where(MatchesSearch);
      }

      // Items of type "V" and "B" are dropped unless the caller clears these flags.
      if (disallowAdvance)
      {
        tileItems = tileItems.Where(item => item.Type != "V");
      }

      if (disallowVoucher)
      {
        tileItems = tileItems.Where(item => item.Type != "B");
      }

      var items = new ObservableCollection<RegisterDataGridItem>();
      foreach (var item in tileItems.Select(item => new RegisterDataGridItem(Loc, CommonLoc, item)))
      {
        items.Add(item);
      }

      ItemsToShow = items;
      Logger.AddToLog("ItemSearch", $"Items: {ItemsToShow.Count}", LogType.Debug);
  }

  private List<RegisterDataGridItem> GetPagedItems(int skip, int pageSize, out int total)
  {
    // The total counts only rows that carry an item, so the paging and the grid total agree.
    var items = ItemsToShow
      .Where(item => item?.Item is not null)
      .Cast<RegisterDataGridItem>()
      .ToList();

    total = items.Count;

    return items
      .Skip(skip)
      .Take(pageSize)
      .ToList();
  }

  private List<string> GetInventoryItemIds()
  {
    return ItemsToShow
      .Where(item => item?.Item?.Inventoriable == true)
      .Select(item => item.Item.Id)
      .Where(id => !string.IsNullOrEmpty(id))
      .ToList();
  }

  private void ApplyPrices(List<RegisterDataGridItem> pagedItems)
  {
    if (pagedItems.Count == 0)
    {
      return;
    }

    // An explicit segment wins. Otherwise the device's default segment is used, or an empty string
    // when there is no device or default.
    var priceSegment = string.IsNullOrEmpty(PriceSegmentId)
      ? ViewModel.PosContext.CurrentPosDevice?.DefaultPriceSegment ?? string.Empty
      : PriceSegmentId;

    var priceInfo = pricelistService.GetPrices(new()
    {
      Items = pagedItems.Select(item => new ItemInfo
      {
        ItemCode = item.BarcodeOrId,
        Quantity = 1m
      }).ToList(),
      LegalPersonId = LegalPerson?.Id,
      ForcedPricelistId = priceSegment,
      EnableLoyaltyCardPriceList = LegalPerson?.LoyalityCardValid ?? false
    }, CancellationToken.None);

    foreach (var item in pagedItems)
    {
      if (item.Item is not null &&
          priceInfo.TryGetValue((item.Item.Id, string.Empty), out var pricing))
      {
        item.Item.Price = pricing.SellingPrice;
        item.Item.DiscountPercent = pricing.Discount ?? 0;
      }
    }
  }

  private static List<string> GetCurrentItemIds(List<RegisterDataGridItem> pagedItems)
  {
    return pagedItems
      .Where(item => item.Item?.Id is not null)
      .Select(item => item.Item.Id)
      .ToList();
  }

  private async Task LoadInventoryAsync(List<RegisterDataGridItem> pagedItems, List<string> inventoryItemIds, int skip, int pageSize)
  {
    // This query sits outside the try below, so its failure skips the local fallback and is
    // swallowed by LoadInventoryAndRefreshAsync.
    var warehouseResult = await Mediator.Send(new GetWarehouseQuery()
    {
      BusinessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
      ElectronicDeviceID = PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
    });

    try
    {
      var result = await Mediator.Send(new GetItemsInventoryQuery()
      {
        Ids = inventoryItemIds,
        WarehouseId = warehouseResult?.Code ?? string.Empty,
        GroupId = LastHTileItem?.ItemGroupId ?? string.Empty,
        Skip = skip,
        Take = pageSize
      });

      // An unsuccessful result leaves inventory unchanged and does not use the local fallback.
      if (!result.Succeeded || result.Data is null)
      {
        return;
      }

      // Until synchronization finishes, quantities already used locally are subtracted, keyed by
      // BarcodeOrId: stock 12 with 3 on hold shows 9.
      var onHoldInventoryItems = ViewModel.SynchronizationWrapper.Finished ?
        new Dictionary<string, decimal>() :
        ViewModel.GetLastUsedInventory();

      // ToDictionary throws on duplicate ids. Like any exception in this block, that sends the
      // load to the local fallback.
      var inventoryLookup = result.Data.Inventories.ToDictionary(item => item.Id);
      foreach (var item in pagedItems)
      {
        onHoldInventoryItems.TryGetValue(item.BarcodeOrId, out var onHoldAmount);
        if (item.Item?.Id is not null && inventoryLookup.TryGetValue(item.Item.Id, out var inventory))
        {
          item.Inventory = inventory.Inventory.RoundTo2() - onHoldAmount;
        }
      }
    }
    catch
    {
      // The local fallback asks for every page item that has an id, not only inventoriable ones,
      // and subtracts no on-hold quantities.
      var localInventory = await InventoryService.GetInventory(new GetLocalItemInventoryQuery()
      {
        Ids = [.. pagedItems
          .Select(item => item.Item?.Id ?? string.Empty)
          .Where(id => id.Length > 0)],
        WarehouseId = warehouseResult?.Code ?? string.Empty
      });

      var localLookup = localInventory.ToDictionary(item => item.ItemCode);
      foreach (var item in pagedItems)
      {

        if (item.Item?.Id is not null && localLookup.TryGetValue(item.Item.Id, out var inventory))
        {
          item.Inventory = inventory.InventoryQuantity.RoundTo2();
        }
      }
    }
  }

  private async Task LoadInventoryAndRefreshAsync(List<RegisterDataGridItem> pagedItems, List<string> inventoryItemIds, int skip, int pageSize, long loadVersion)
  {
    // Exceptions are swallowed so the fire-and-forget task never faults. The refresh below still
    // runs and clears the loading state.
    try
    {
      await LoadInventoryAsync(pagedItems, inventoryItemIds, skip, pageSize);
    }
    catch { }

    // Grid state is changed only on the main thread, and Grid must be assigned by then.
    MainThread.BeginInvokeOnMainThread(() =>
    {
      // A newer ReadItems call has started another load, so this result is stale and is dropped.
      if (loadVersion != Volatile.Read(ref inventoryLoadVersion))
      {
        return;
      }
      CachedItems = pagedItems;
      IsInventoryLoading = false;
      // Rebind makes the grid call ReadItems again. With unchanged ids it now receives
      // CachedItems.
      Grid.Rebind();
    });
  }

  private HashSet<string> exactSearchItemIds = [];

  private void InitializeSearchState()
  {
    // The query is compared against id, barcode, supplier code and comparison code, then items
    // found through the EAN code table are added.
    exactSearchItemIds = ItemSearchExactMatch.FindItemIds(
      SearchQuery,
      ViewModel.CodeTableCacheService.Items,
      item => item.Id,
      item => [item.Id, item.Barcode, item.SupplierItemCode, item.ComparisonCode]);
    exactSearchItemIds.UnionWith(ItemSearchExactMatch.FindEanItemIds(SearchQuery, ViewModel.CodeTableCacheService.EANCodes));
  }

  private IEnumerable<ItemDto> GetTileGroupItems(TileSchemaDefinition tileSchema, string groupId)
  {
      var group = tileSchema.Groups.FirstOrDefault(group => group.Id == groupId);
      if (group is null)
      {
        // An unknown group id yields no items.
        return [];
      }

      return TileSchemaResolver.ResolveGroup(
          group,
          ViewModel.CodeTableCacheService.Items,
          ViewModel.CodeTableCacheService.ItemsMap)
        .Select(resolvedItem => resolvedItem.Item);
  }

  private bool MatchesSearch(ItemDto item)
  {
    if (string.IsNullOrWhiteSpace(SearchQuery))
    {
      // A blank query matches every item.
      return true;
    }

    var fields = new[]
    {
      item.Id,
      item.Name,
      item.Name2,
      item.Barcode,
      item.SupplierItemCode,
      item.ComparisonCode
    };

    var query = SearchQuery.Trim();
    if (query.Contains('*'))
    {
      // A * acts as a wildcard and the pattern must match the whole field, ignoring case: "ab*"
      // matches "Abcd" but not "xab".
      var pattern = "^" + Regex.Escape(query).Replace("\\*", ".*") + "$";
      return fields.Any(field => Regex.IsMatch(field ?? string.Empty, pattern, RegexOptions.IgnoreCase));
    }

    // Terms are split on "//" when it is present, which lets a term contain spaces, and otherwise
    // on spaces. Every term must occur in some field: "milk 1l" needs both "milk" and "1l".
    var searchTerms = query.Contains("//", StringComparison.Ordinal)
      ? query.Split("//", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
      : query.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    return searchTerms.All(term => fields.Any(field => (field ?? string.Empty).Contains(term, StringComparison.InvariantCultureIgnoreCase)));
  }

  public void SetPriceParameters(string priceSegmentId, LegalPersonDto legalPerson)
  {
    // These values take effect on the next ReadItems, when ApplyPrices builds its request.
    PriceSegmentId = priceSegmentId;
    LegalPerson = legalPerson;
  }
}
