namespace miteRen.Common;

/// <summary>
/// Fixed strings shared across parts.
/// </summary>
public static class CommonStrings
{
    /// <summary>
    /// Stands for every entry where a list of ids is asked for.
    /// </summary>
    public const string ALL = "ALL";
}
