namespace miteRen.Common.Enumerations.Shortcut;

[Flags]  // Use Flags, when a lot keys can be combined together to perform action
public enum ModCode
{
    /// <summary>
    /// Each value is a single bit, so combinations OR together; Ctrl+Alt is 6.
    /// </summary>
    None = 0,

    Shift = 1,

    Ctrl = 2,

    Alt = 4,

    Meta = 8,
}
