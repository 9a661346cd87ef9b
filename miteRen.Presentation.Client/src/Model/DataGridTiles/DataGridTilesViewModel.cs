/*
 * Builds the tiles shown in a register's data grid from the cached tile schema. It shows either
 * one tile per configured group, or the items of one group or of all groups, filtered by the
 * search query and item-type flags and priced through the optional pricelist service. Initialize
 * stores its arguments so that a change to NumberOfColumns can replay it through RebuildItems.
 * Each build clears ItemsToShow, recomputes the exact-match ids, appends tiles and pads each block
 * with null entries to a multiple of NumberOfColumns. It finishes by setting a new
 * ItemsToShowVersion.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Helpers;
using miteRen.Common.Models.TileSchemas;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.ItemSearch;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.DataGridTiles;

public class DataGridTilesViewModel<T, TItem, H>
    where T : DocumentHeadDto
    where TItem : DocumentItemDto
    where H : RegisterHeaderViewModel<T>
{
    /// <summary>
    /// Ids of items whose codes or EAN codes equal the query, recomputed on every build; when
    /// non-empty it replaces the text matching in MatchesSearch.
    /// </summary>
    private HashSet<string> exactSearchItemIds = new(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Ids already emitted during the current build, checked only while a query is set, so an item
    /// configured in several groups appears once.
    /// </summary>
    private readonly HashSet<string> addedSearchItemIds = new(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// These four fields hold the last Initialize arguments so RebuildItems can repeat the same
    /// build.
    /// </summary>
    private string lastPriceSegmentId = string.Empty;
    private bool lastDisallowAdvance = true;
    private bool lastDisallowVoucher = true;
    private LegalPersonDto? lastLegalPerson;
    
    public int PageSize { get; set; } = 20;
    public int RowHeight { get; set; } = 164;
    public IPricelistService? PricelistService { get; set; }

    private int numberOfColumns = 5;
    public int NumberOfColumns
    {
        get => numberOfColumns;
        set
        {
            // Unchanged values skip the rebuild, and zero or negative values are ignored because
            // AddPadding divides by this value.
            if (numberOfColumns == value || value <= 0)
            {
                return;
            }

            numberOfColumns = value;
            // Padding depends on the column count, so the tile list is rebuilt with the stored
            // arguments.
            RebuildItems();
        }
    }

    public ObservableCollection<RegisterDataGridGroupTileItem> ItemsToShow { get; } = new();
    public bool ShowGrouped { get; set; }
    /// <summary>
    /// Gets a fresh Guid after every completed build, so a consumer can detect a new list by
    /// comparing values.
    /// </summary>
    public Guid ItemsToShowVersion { get; set; }

    /// <summary>
    /// Text typed by the cashier in the register search box.
    /// </summary>
    public string SearchQuery { get; set; } = string.Empty;

    public RegisterBaseItemViewModel<T, TItem, H> ViewModel { get; private set; } = null!;
    public string? LastGroupId { get; set; }
    public TileSchemaDefinition? LastTileSchema { get; set; }

    /// <summary>
    /// Initializes the tile view model from the selected tile schema.
    /// </summary>
    public void Initialize(
        RegisterBaseItemViewModel<T, TItem, H> viewModel,
        string groupId,
        string priceSegmentId = "",
        LegalPersonDto? legalPerson = null,
        bool disallowAdvance = true,
        bool disallowVoucher = true)
    {
        ViewModel = viewModel;

        // Without a schema nothing else is stored and ItemsToShow keeps its old contents;
        // LastTileSchema stays unset, so RebuildItems does nothing either.
        TileSchemaDefinition? schema = ViewModel.CodeTableCacheService.TileSchema;
        if (schema is null)
        {
            return;
        }

        LastGroupId = groupId;
        LastTileSchema = schema;
        lastPriceSegmentId = priceSegmentId;
        lastLegalPerson = legalPerson;
        lastDisallowAdvance = disallowAdvance;
        lastDisallowVoucher = disallowVoucher;
        ItemsToShow.Clear();
        InitializeSearchState();

        // In mode 1 with no group and an empty query, only the group tiles are shown; a non-empty
        // query instead falls through to searching every group.
        int mode = TileSchemaModes.Resolve(schema.Mode);
        if (mode == 1 && groupId == null && string.IsNullOrWhiteSpace(SearchQuery))
        {
            AddGroupTiles(schema);
            MarkItemsChanged();
            return;
        }

        // Group id "-1", or mode 1 with no group, lists items from all groups, each group padded
        // to start on a new row.
        ShowGrouped = groupId == "-1" || (mode == 1 && groupId == null);

        if (ShowGrouped)
        {
            foreach (TileGroupDefinition group in schema.Groups)
            {
                AddResolvedItems(group, priceSegmentId, legalPerson, disallowAdvance, disallowVoucher);
            }
        }
        else
        {
            // An unknown group id adds nothing, leaving ItemsToShow empty.
            TileGroupDefinition? group = schema.Groups.FirstOrDefault(group => group.Id == groupId);
            if (group is not null)
            {
                AddResolvedItems(group, priceSegmentId, legalPerson, disallowAdvance, disallowVoucher);
            }
        }

        MarkItemsChanged();
    }

    /// <summary>
    /// Adds every configured group as a tile and pads the last row.
    /// </summary>
    private void AddGroupTiles(TileSchemaDefinition schema)
    {
        foreach (TileGroupDefinition group in schema.Groups)
        {
            ItemsToShow.Add(new RegisterDataGridGroupTileItem
            {
                Id = group.Id,
                GroupId = group.Id,
                GroupName = group.Name,
                GroupColor = group.Color,
                IsGroupTile = true
            });
        }

        AddPadding(schema.Groups.Count);
    }

    private void AddResolvedItems(TileGroupDefinition group, string priceSegmentId = "", LegalPersonDto? legalPerson = null, bool disallowAdvance = true, bool disallowVoucher = true)
    {
        IEnumerable<ResolvedTileItem> resolvedItems = TileSchemaResolver.ResolveGroup(
            group,
            ViewModel.CodeTableCacheService.Items,
            ViewModel.CodeTableCacheService.ItemsMap);

        if (exactSearchItemIds.Count > 0)
        {
            // Exact code or EAN hits take priority; text matching is skipped entirely while any
            // exist.
            resolvedItems = resolvedItems.Where(item => exactSearchItemIds.Contains(item.Item.Id));
        }
        else
        {
            resolvedItems = resolvedItems.Where(item => MatchesSearch(item.Item));
        }

        if (!string.IsNullOrWhiteSpace(SearchQuery))
        {
            // HashSet.Add returns false for an id already seen, so this filter drops duplicates
            // across groups; it has a side effect and runs when the query is enumerated.
            resolvedItems = resolvedItems.Where(item => addedSearchItemIds.Add(item.Item.Id));
        }

        if (disallowAdvance)
        {
            // Items of type "V" are removed when disallowAdvance is set, and type "B" below when
            // disallowVoucher is set.
            resolvedItems = resolvedItems.Where(item => item.Item.Type != "V");
        }

        if (disallowVoucher)
        {
            resolvedItems = resolvedItems.Where(item => item.Item.Type != "B");
        }

        // Materialized once so the duplicate filter runs exactly once per item; enumerating the
        // query a second time would find every id already added and drop them all.
        List<ResolvedTileItem> matchedItems = resolvedItems.ToList();
        // Prices come back keyed by (item id, empty string); with no pricelist service the
        // dictionary is empty and every tile falls back to the item's own price.
        Dictionary<(string, string), PriceInfoForItemDto> prices =
            PricelistService?.GetPrices(new GetPriceInfoQuery
            {
                Items = matchedItems.Select(item => new ItemInfo
                {
                    ItemCode = item.Item.Id,
                    Quantity = 1
                }).ToList(),
                DefaultPricelistId = priceSegmentId,
                EnableLoyaltyCardPriceList = legalPerson?.LoyalityCardValid ?? false
            }) ?? new Dictionary<(string, string), PriceInfoForItemDto>();

        List<RegisterDataGridGroupTileItem> matchedTiles = matchedItems
            .Select(resolvedItem =>
            {
                ItemDto item = resolvedItem.Item;
                decimal? price = prices.TryGetValue((item.Id, string.Empty), out PriceInfoForItemDto? priceInfo)
                    ? priceInfo.SellingPrice
                    : item.Price;

                return new RegisterDataGridGroupTileItem
                {
                    Id = GuidHelper.GetUUID(),
                    GroupId = group.Id,
                    GroupName = group.Name,
                    GroupColor = group.Color,
                    Item = new RegisterDataGridTileItem
                    {
                        Id = item.Id,
                        Text = item.Name,
                        Text2 = item.Name2,
                        ImageSource = ImageHelper.GetDataUrl(item.Image),
                        SubText = item.MeasurementUnit,
                        FooterText = price is > 0
                            ? $"{price.Value.ToString($"n{ViewModel.ParameterLoader.PriceNumberOfDecimals}")} {ViewModel.Currency}"
                            : $"- {ViewModel.Currency}",
                        TileHeaderHtmlColor = resolvedItem.Color,
                        ItemType = item.Type
                    }
                };
            })
            .ToList();

        foreach (RegisterDataGridGroupTileItem tile in matchedTiles)
        {
            ItemsToShow.Add(tile);
        }

        // Padding is added per group, so in the grouped view each group's tiles start on a new
        // row.
        AddPadding(matchedTiles.Count);
    }

    /// <summary>
    /// Adds empty placeholder tiles so the final row is completely filled, keeping tile widths stable.
    /// </summary>
    private void AddPadding(int itemCount)
    {
        // For example 7 tiles and 5 columns give remainder 2 and padding 3, filling the row to 10
        // entries; 10 tiles need no padding.
        int remainder = itemCount % NumberOfColumns;
        int padding = remainder == 0 ? 0 : NumberOfColumns - remainder;

        for (int index = 0; index < padding; index++)
        {
            // Placeholders are null entries, so anything reading ItemsToShow must allow null
            // elements.
            ItemsToShow.Add(null!);
        }
    }

    private void RebuildItems()
    {
        if (ViewModel == null || LastTileSchema == null)
        {
            return;
        }

        // LastGroupId may legitimately be null here, which replays the mode 1 group or all-groups
        // view.
        Initialize(ViewModel, LastGroupId!, lastPriceSegmentId, lastLegalPerson, lastDisallowAdvance, lastDisallowVoucher);
    }

    private void InitializeSearchState()
    {
        addedSearchItemIds.Clear();
        // Exact matching compares the query with the item id, barcode, supplier item code and
        // comparison code, then adds items found through the EAN code list.
        exactSearchItemIds = ItemSearchExactMatch.FindItemIds(
            SearchQuery,
            ViewModel.CodeTableCacheService.Items,
            item => item.Id,
            item => new[] { item.Id, item.Barcode, item.SupplierItemCode, item.ComparisonCode });

        exactSearchItemIds.UnionWith(ItemSearchExactMatch.FindEanItemIds(
            SearchQuery,
            ViewModel.CodeTableCacheService.EANCodes));
    }

    /// <summary>
    /// Returns true if the query matches the item.
    /// Multiple terms separated by spaces or // are treated as AND conditions.
    /// * acts as a wildcard, for example a* matches anything starting with a, *z matches anything ending with z, *ab* contains ab.
    /// </summary>
    private bool MatchesSearch(ItemDto item)
    {
        if (string.IsNullOrWhiteSpace(SearchQuery))
        {
            return true;
        }

        string[] fields = [item.Id, item.Name, item.Name2, item.Barcode, item.SupplierItemCode, item.ComparisonCode];
        string query = SearchQuery.Trim();

        if (query.Contains('*'))
        {
            // With a wildcard the whole trimmed query becomes one anchored pattern, so "a*"
            // becomes "^a.*$" and spaces are not treated as term separators; one matching field is
            // enough.
            string pattern = "^" + Regex.Escape(query).Replace("\\*", ".*") + "$";
            return fields.Any(field => Regex.IsMatch(field ?? string.Empty, pattern, RegexOptions.IgnoreCase));
        }

        // A "//" separator takes precedence, so "red wine//0.75" yields the terms "red wine" and
        // "0.75"; otherwise the query is split on spaces.
        string[] terms = query.Contains("//", StringComparison.Ordinal)
            ? query.Split("//", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            : query.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        // Each term must occur, case-insensitively, in at least one field, but different terms may
        // match different fields.
        return terms.All(term => fields.Any(field => (field ?? string.Empty).Contains(term, StringComparison.InvariantCultureIgnoreCase)));
    }

    private void MarkItemsChanged() => ItemsToShowVersion = Guid.NewGuid();
}
