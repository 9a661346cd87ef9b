namespace miteRen.Common.UI.Model
{
    /// <summary>
    /// Look of a context-menu item; the name, lower-cased, ends its s-context-menu-item-* class.
    /// </summary>
    public enum SContextMenuItemType
    {
        Default,
        Primary,
        Highlighted,
        Danger,
        Delete,
        Destructive
    }
}
