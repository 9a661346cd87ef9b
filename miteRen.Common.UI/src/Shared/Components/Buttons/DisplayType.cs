namespace miteRen.Common.UI.Shared.Components.Buttons
{
    /// <summary>
    /// How a toolbar button shows: its icon and text, or its icon only.
    /// </summary>
    public enum DisplayType
    {
        IconText,
        Icon
    }
}
