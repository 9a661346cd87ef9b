/*
 * Checks a schema and throws on the first rule it breaks. Group and tile IDs share one
 * case-insensitive set, so a tile cannot reuse a group's ID. Checks run in order, group by group
 * with each group's tiles, so the exception reports only the earliest problem.
 */
namespace miteRen.Common.Models.TileSchemas
{
    public static class TileSchemaValidator
    {
        public static void Validate(TileSchemaDefinition definition)
        {
            ArgumentNullException.ThrowIfNull(definition);
            ArgumentNullException.ThrowIfNull(definition.Groups);

            // One set covers both levels: group "A" followed by tile "a" is reported as a
            // duplicate.
            var ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var group in definition.Groups)
            {
                ArgumentNullException.ThrowIfNull(group);
                RequireUniqueId(group.Id, "group", ids);
                RequireValue(group.Name, "Every tile group requires a name.");
                RequireValue(group.Color, "Every tile group requires a color.");
                ArgumentNullException.ThrowIfNull(group.Items);

                // An automatic group must name an item group. A manual group must leave
                // ItemGroupId null, and even an empty string counts as a reference and throws.
                if (group.Kind == TileGroupKind.ItemGroup)
                    RequireValue(group.ItemGroupId, "An automatic tile group requires an ERP item group.");
                else if (group.ItemGroupId is not null)
                    throw new InvalidOperationException("A manual tile group cannot reference an ERP item group.");

                foreach (var tile in group.Items)
                {
                    ArgumentNullException.ThrowIfNull(tile);
                    RequireUniqueId(tile.Id, "tile", ids);
                    RequireValue(tile.ItemId, "Every tile requires an ERP item ID.");

                    // In automatic groups the tiles only act as color overrides, so each one needs
                    // a color.
                    if (group.Kind == TileGroupKind.ItemGroup)
                        RequireValue(tile.Color, "Every automatic item color override requires a color.");
                }
            }
        }

        private static void RequireUniqueId(string id, string label, HashSet<string> ids)
        {
            RequireValue(id, $"Every {label} requires an ID.");
            // HashSet.Add returns false when the ID is already present.
            if (!ids.Add(id))
                throw new InvalidOperationException($"Duplicate tile schema ID '{id}'.");
        }

        private static void RequireValue(string? value, string message)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new InvalidOperationException(message);
        }
    }
}
