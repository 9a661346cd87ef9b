/*
 * A single tile: its ID, the ERP item it shows, and an optional color override.
 */
namespace miteRen.Common.Models.TileSchemas
{
    public sealed class TileDefinition
    {
        public string Id { get; set; } = string.Empty;

        public string ItemId { get; set; } = string.Empty;

        public string? Color { get; set; }
    }
}
