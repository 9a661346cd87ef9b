/*
 * Wraps a browser key-name string, with preset values for editing, modifier, function and digit
 * keys, plus lowercase i and s. Equality, ==, != and GetHashCode all ignore case under ordinal
 * rules. So new Key("I") equals Key.I and lands in the same hash bucket, which keeps dictionary
 * and set lookups consistent with ==.
 */
namespace miteRen.Common.Enumerations.Shortcut;

/// <summary>
/// A key as the browser names it (KeyboardEvent.key), compared without regard to case.
/// </summary>
public readonly struct Key : IEquatable<Key>
{
    /// <summary>
    /// A null argument becomes an empty string. Only default(Key), which skips this constructor,
    /// has a null Value, and it equals only another Key with a null Value.
    /// </summary>
    public Key(string value) => Value = value ?? string.Empty;

    public string Value { get; }

    public static readonly Key Enter = new("Enter");
    public static readonly Key Escape = new("Escape");
    public static readonly Key Insert = new("Insert");
    public static readonly Key Shift = new("Shift");
    public static readonly Key Control = new("Control");
    public static readonly Key Alt = new("Alt");
    public static readonly Key Meta = new("Meta");
    public static readonly Key F1 = new("F1");
    public static readonly Key F2 = new("F2");
    public static readonly Key F3 = new("F3");
    public static readonly Key F4 = new("F4");
    public static readonly Key F6 = new("F6");
    public static readonly Key F7 = new("F7");
    public static readonly Key F8 = new("F8");
    public static readonly Key F9 = new("F9");
    public static readonly Key F10 = new("F10");
    public static readonly Key F11 = new("F11");
    public static readonly Key F12 = new("F12");
    public static readonly Key I = new("i");
    public static readonly Key S = new("s");
    public static readonly Key Num0 = new("0");
    public static readonly Key Num1 = new("1");
    public static readonly Key Num2 = new("2");
    public static readonly Key Num3 = new("3");
    public static readonly Key Num4 = new("4");
    public static readonly Key Num5 = new("5");
    public static readonly Key Num6 = new("6");
    public static readonly Key Num7 = new("7");
    public static readonly Key Num8 = new("8");
    public static readonly Key Num9 = new("9");

    /// <summary>
    /// Implicit, unlike Code's explicit cast, so a Key can be passed wherever a string is expected.
    /// </summary>
    public static implicit operator string(Key key) => key.Value ?? string.Empty;

    public bool Equals(Key other) => string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    public override bool Equals(object? obj) => obj is Key other && Equals(other);
    /// <summary>
    /// Hashes the same case-insensitive form that Equals compares, and maps a null Value to the
    /// hash of an empty string.
    /// </summary>
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Value ?? string.Empty);
    public static bool operator ==(Key left, Key right) => left.Equals(right);
    public static bool operator !=(Key left, Key right) => !left.Equals(right);
    public override string ToString() => Value ?? string.Empty;
}
