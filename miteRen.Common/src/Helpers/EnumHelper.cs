namespace miteRen.Common.Helpers;

/// <summary>
/// Typed shortcuts over <see cref="Enum"/> for one enum type.
/// </summary>
public static class EnumHelper<T> where T : struct, Enum
{
    /// <summary>The member named by value (its name or number); an unknown value throws.</summary>
    public static T Parse(string value) => Enum.Parse<T>(value);

    /// <summary>All members, in declaration order.</summary>
    public static IEnumerable<T> GetValues() => Enum.GetValues<T>();
}
