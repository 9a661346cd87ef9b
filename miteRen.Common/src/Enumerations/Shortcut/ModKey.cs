namespace miteRen.Common.Enumerations.Shortcut;

[Flags]  // Use Flags, when a lot keys can be combined together to perform action
public enum ModKey
{
    /// <summary>
    /// Shift (1) is absent here, so Shift cannot be expressed as a modifier of this type; bit
    /// values match ModCode.
    /// </summary>
    None = 0, // No modifer key

    Ctrl = 2,

    Alt = 4,

    Meta = 8,
}
