/*
 * A tile group, either a manual list of tiles or an automatic selection by ItemGroupId. Its Color
 * is the fallback for tiles that have no color of their own.
 */
namespace miteRen.Common.Models.TileSchemas
{
    public sealed class TileGroupDefinition
    {
        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public TileGroupKind Kind { get; set; }

        public string Color { get; set; } = "#11FFFF";

        public string? ItemGroupId { get; set; }

        public List<TileDefinition> Items { get; set; } = [];
    }
}
