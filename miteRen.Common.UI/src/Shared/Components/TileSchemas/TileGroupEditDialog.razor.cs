/*
 * Holds a name string and a colour string for a tile group, with the colour starting as "#11FFFF".
 */
namespace miteRen.Common.UI.Shared.Components.TileSchemas;

public sealed class TileGroupEditModel
{
    public string Name { get; set; } = string.Empty;
    public string Color { get; set; } = "#11FFFF";
}
