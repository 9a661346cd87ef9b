/*
 * Holds an optional item colour, which starts as null, alongside a group colour string that starts
 * empty.
 */
namespace miteRen.Common.UI.Shared.Components.TileSchemas;

public sealed class TileItemColorEditModel
{
    public string? Color { get; set; }
    public string GroupColor { get; set; } = string.Empty;
}
