using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Model.CardList;

/// <summary>
/// One header or footer action of a card: a font icon, an icon class, or neither (text only).
/// </summary>
public class CardActionModel
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public FontIcon? Icon { get; set; }

    public string? IconClass { get; set; }
}
