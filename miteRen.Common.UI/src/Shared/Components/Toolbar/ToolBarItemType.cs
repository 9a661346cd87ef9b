namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// What an SToolbarItem holds: a button (its child content) or an empty spacer.
/// </summary>
public enum ToolBarItemType
{
    Button,
    Spacer
}
