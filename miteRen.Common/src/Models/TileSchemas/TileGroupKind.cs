/*
 * Defines the tile group kinds, Manual and ItemGroup, which System.Text.Json serializes through
 * TileGroupKindJsonConverter instead of its default enum handling. It also holds the default tile
 * color.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Common.Models.TileSchemas;

[JsonConverter(typeof(TileGroupKindJsonConverter))]
public enum TileGroupKind
{
    Manual = 0,
    ItemGroup = 1
}

public static class TileSchemaDefaults
{
    public const string Color = "#11FFFF";
}
