/*
 * Wraps int, decimal and hex parsing so that invalid input yields 0 instead of an exception. Int
 * and decimal parsing follow the current culture, while hex parsing uses the invariant culture.
 */
using System.Globalization;

namespace miteRen.Common.Helpers;

public static class ParserHelper
{
    public static bool IsParsableToInt(string value)
    {
        return int.TryParse(value, out _);
    }

    public static int SafeParseToInt(string value)
    {
        return !int.TryParse(value, out var returnValue) ? 0 : returnValue;
    }

    public static string SafeParseIntToHex(int value)
    {
        return value.ToString("X");
    }

    /// <summary>
    /// Hex text is read as a two's-complement int, so FFFFFFFF gives -1, the inverse of
    /// SafeParseIntToHex.
    /// </summary>
    public static int SafeParseHexToInt(string value)
    {
        return !int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var returnValue) ? 0 : returnValue;
    }

    public static bool IsParsableToDecimal(string value)
    {
        return decimal.TryParse(value, out _);
    }

    public static decimal SafeParseToDecimal(string value)
    {
        return !decimal.TryParse(value, out var returnValue) ? 0M : returnValue;
    }
}
