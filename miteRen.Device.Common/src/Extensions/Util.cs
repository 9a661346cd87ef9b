/*
 * Extension helpers that fill a list from loosely typed arguments and turn hex or decimal digit
 * strings into byte arrays.
 */
using System.Numerics;

namespace miteRen.Device.Common.Extensions;

public static class Util
{
    /// <summary>
    /// A T is added, an IEnumerable&lt;T&gt; is added element by element, and anything else, null
    /// included, is skipped; false means something was skipped, though the matching items are still
    /// added.
    /// </summary>
    public static bool AddRange<T>(this List<T> list, params object[] items)
    {
        var hasUnmatchingItems = false;
        foreach (var item in items)
        {
            if (item is T t)
            {
                var itemToAdd = t;
                list.Add(itemToAdd);
            }
            else if (item is IEnumerable<T> enumerable)
            {
                list.AddRange(enumerable);
            }
            else
            {
                hasUnmatchingItems = true;
                continue;
            }
        }

        return !hasUnmatchingItems;
    }

    /// <summary>
    /// Reads two characters per byte from each even index, so "0AFF" gives {0x0A, 0xFF}; an
    /// odd-length string makes Substring throw on its last character.
    /// </summary>
    public static byte[] HEXStringToByteArray(this string value)
    {
        return Enumerable.Range(0, value.Length)
            .Where(x => x % 2 == 0)
            .Select(x => Convert.ToByte(value.Substring(x, 2), 16))
            .ToArray();
    }
    /// <summary>
    /// BigInteger.ToByteArray is little-endian two's complement, so the reversal gives big-endian
    /// bytes that may start with a sign byte: "255" gives {0x00, 0xFF}.
    /// </summary>
    public static byte[] DECStringToByteArray(this string value)
    {
        return BigInteger.Parse(value).ToByteArray().Reverse().ToArray();
    }
}
