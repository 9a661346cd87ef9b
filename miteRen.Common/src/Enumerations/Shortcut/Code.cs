/*
 * Wraps a browser key-code string in a record struct and offers ready values for the letters A to
 * Z plus F2 and F7; for example, Code.A holds "KeyA". Equality comes from the record struct and
 * compares Value exactly, so new Code("keya") does not equal Code.A. A default Code has a null
 * Value, which the conversion and ToString both turn into an empty string.
 */
namespace miteRen.Common.Enumerations.Shortcut;

/// <summary>
/// A physical key as the browser names it (KeyboardEvent.code), independent of layout.
/// </summary>
public readonly record struct Code(string Value)
{
    public static readonly Code A = new("KeyA");
    public static readonly Code B = new("KeyB");
    public static readonly Code C = new("KeyC");
    public static readonly Code D = new("KeyD");
    public static readonly Code E = new("KeyE");
    public static readonly Code F = new("KeyF");
    public static readonly Code G = new("KeyG");
    public static readonly Code H = new("KeyH");
    public static readonly Code I = new("KeyI");
    public static readonly Code J = new("KeyJ");
    public static readonly Code K = new("KeyK");
    public static readonly Code L = new("KeyL");
    public static readonly Code M = new("KeyM");
    public static readonly Code N = new("KeyN");
    public static readonly Code O = new("KeyO");
    public static readonly Code P = new("KeyP");
    public static readonly Code Q = new("KeyQ");
    public static readonly Code R = new("KeyR");
    public static readonly Code S = new("KeyS");
    public static readonly Code T = new("KeyT");
    public static readonly Code U = new("KeyU");
    public static readonly Code V = new("KeyV");
    public static readonly Code W = new("KeyW");
    public static readonly Code X = new("KeyX");
    public static readonly Code Y = new("KeyY");
    public static readonly Code Z = new("KeyZ");
    public static readonly Code F2 = new("F2");
    public static readonly Code F7 = new("F7");

    /// <summary>
    /// The conversion is explicit, so a Code must be cast, as in (string)Code.F2, before it is used
    /// as a string; Key, by contrast, converts implicitly.
    /// </summary>
    public static explicit operator string(Code code) => code.Value ?? string.Empty;

    public override string ToString() => Value ?? string.Empty;
}
