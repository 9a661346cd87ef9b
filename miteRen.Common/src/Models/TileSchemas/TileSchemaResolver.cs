/*
 * Turns a schema into concrete (group, item, color) entries. A tile color that is not blank wins;
 * otherwise the group color is used. Automatic groups yield every item whose Group matches
 * ItemGroupId ignoring case, in the order of the items list, colored by any matching tile
 * override. Manual groups follow tile order and skip tiles whose item is not in the map. Results
 * are produced lazily through yield.
 */
using miteRen.Common.DTOs;

namespace miteRen.Common.Models.TileSchemas
{
    public sealed record ResolvedTileItem(TileGroupDefinition Group, ItemDto Item, string Color);

    public static class TileSchemaResolver
    {
        public static string ResolveColor(string groupColor, string? itemColor)
            => string.IsNullOrWhiteSpace(itemColor) ? groupColor : itemColor;

        public static string ResolveColor(TileGroupDefinition group, TileDefinition tile)
            => ResolveColor(group.Color, tile.Color);

        public static string ResolveAutomaticColor(TileGroupDefinition group, string itemId)
        {
            // LastOrDefault means the last override for an item wins. With two tiles for item "X"
            // colored red and blue, the item gets blue. With no matching tile, the group color is
            // used.
            return group.Items
                .LastOrDefault(tile => string.Equals(tile.ItemId, itemId, StringComparison.OrdinalIgnoreCase))
                is { } tile
                ? ResolveColor(group, tile)
                : group.Color;
        }

        public static IEnumerable<ResolvedTileItem> ResolveGroup(
            TileGroupDefinition group,
            IReadOnlyList<ItemDto> items,
            IReadOnlyDictionary<string, ItemDto> itemsMap)
        {
            if (group.Kind == TileGroupKind.ItemGroup)
            {
                // A null ItemGroupId matches items whose Group is also null, since string.Equals
                // treats two nulls as equal.
                foreach (var item in items.Where(item => string.Equals(item.Group, group.ItemGroupId, StringComparison.OrdinalIgnoreCase)))
                    yield return new ResolvedTileItem(group, item, ResolveAutomaticColor(group, item.Id));
            }
            else
            {
                foreach (var tile in group.Items)
                {
                    // Tiles that reference missing items are dropped silently. Whether the lookup
                    // ignores case depends on the dictionary's comparer.
                    if (itemsMap.TryGetValue(tile.ItemId, out var item))
                        yield return new ResolvedTileItem(group, item, ResolveColor(group, tile));
                }
            }
        }

        public static IEnumerable<ResolvedTileItem> ResolveAll(
            TileSchemaDefinition schema,
            IReadOnlyList<ItemDto> items,
            IReadOnlyDictionary<string, ItemDto> itemsMap)
        {
            foreach (var group in schema.Groups)
            {
                foreach (var resolved in ResolveGroup(group, items, itemsMap))
                    yield return resolved;
            }
        }
    }
}
