/*
 * Defines the data behind a tile item picker. Rows extend ItemDto with their group's name. The
 * model keeps the full row list, the selected rows and two colour strings.
 */
using miteRen.Common.DTOs;

namespace miteRen.Common.UI.Shared.Components.TileSchemas;

public sealed class TileItemPickerModel
{
    public List<TileItemPickerRow> Data { get; set; } = [];

    public List<TileItemPickerRow> SelectedItems { get; set; } = [];
    /// <summary>
    /// The header colour starts as null, while GroupColor starts as "#11FFFF".
    /// </summary>
    public string? TileHeaderHtmlColor { get; set; } = null;
    public string GroupColor { get; set; } = "#11FFFF";
}

public sealed class TileItemPickerRow : ItemDto
{
    public string GroupName { get; set; } = string.Empty;
}
