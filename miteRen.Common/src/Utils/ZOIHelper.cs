/*
 * Converts a GUID string into the decimal form of its 128-bit value. ZOI2DecimalString parses the
 * text with new Guid and hands it to GuidToDecimalString, which packs the bytes into eight 16-bit
 * words and divides by 10000 again and again to emit digits from least significant upward, then
 * reverses them. The caller left-pads the result to 39 digits and returns an empty string if
 * parsing or conversion throws.
 */
using System;
using System.Linq;

namespace miteRen.Common.Utils
{
    public static class ZOIHelper
    {
        private static string GuidToDecimalString(Guid guid)
        {
            // 128 bit unsigned integer represented using eight 16-bit
            // values in little endian order.
            var bytes = guid.ToByteArray();
            // buffer[0] is the least significant word; the byte pairs undo ToByteArray's
            // little-endian first three fields, so the number equals the GUID's 32 hex digits read
            // as one big-endian value.
            var buffer = new int[]
            {
                (bytes[14] & 0xff) << 8 | bytes[15] & 0xff,
                (bytes[12] & 0xff) << 8 | bytes[13] & 0xff,
                (bytes[10] & 0xff) << 8 | bytes[11] & 0xff,
                (bytes[8] & 0xff) << 8 | bytes[9] & 0xff,
                (bytes[7] & 0xff) << 8 | bytes[6] & 0xff,
                (bytes[5] & 0xff) << 8 | bytes[4] & 0xff,
                (bytes[1] & 0xff) << 8 | bytes[0] & 0xff,
                (bytes[3] & 0xff) << 8 | bytes[2] & 0xff
            };

            // used counts the significant words; leading zero words are dropped so the loops skip
            // them.
            int used = buffer.Length;

            while (used != 0 && buffer[used - 1] == 0)
            {
                --used;
            }

            int index = 0;
            // Forty chars cover the 39 digits of the largest 128-bit value.
            char[] chars = new char[40];

            while (used != 0)
            {
                // Fast path for a single word: (val * 0x6667) >> 18 equals val / 10 for this
                // range, e.g. 123 gives 12 and digit 3.
                if (used == 1 && buffer[0] > 0 && buffer[0] <= 32767)
                {
                    var val = buffer[0];
                    while (val != 0)
                    {
                        var div = (val * 0x6667) >> 18; // div = val / 10;
                        chars[index++] = (char)(48 + val - div * 10);
                        val = div;
                    }
                    break;
                }
                // Fast path when the value fits in 31 bits; plain long division is used here.
                if (used == 2 && buffer[1] > 0 && buffer[1] <= 32767)
                {
                    var val = (buffer[0] & 0xffffL) | ((buffer[1] & 0xffffL) << 16);
                    while (val != 0)
                    {
                        var div = val / 10;
                        chars[index++] = (char)(48 + (val - div * 10));
                        val = div;
                    }
                    break;
                }

                // Divide buffer by 10000 and store mod as remainder

                int i = used;
                long remainder = 0;

                // Long division from the most significant word: the remainder stays below 10000,
                // so remainder << 16 plus one word still fits in a long.
                while (i-- > 0)
                {
                    var value = (buffer[i] & 0xffffL) | (remainder << 16);
                    var div = value / 10000;
                    buffer[i] = (int)div;
                    remainder = value - 10000 * div;
                }

                var val2 = remainder;

                // Dropping emptied top words lets a small quotient reach a fast path on the next
                // pass.
                while (used != 0 && buffer[used - 1] == 0)
                {
                    --used;
                }

                // Extract 4 digits

                int div2 = (int)(((val2) * 3277) >> 15); // div2 = val2 / 10
                // 3277 / 32768 stands in for 1/10 for values up to 9999; each chunk always gives
                // four digits, keeping inner zeros.
                chars[index++] = (char)(48 + val2 - div2 * 10);
                val2 = div2;

                div2 = (int)(((val2) * 3277) >> 15); // div2 = val2 / 10
                chars[index++] = (char)(48 + val2 - div2 * 10);
                val2 = div2;

                div2 = (int)(((val2) * 3277) >> 15); // div2 = val2 / 10
                chars[index++] = (char)(48 + val2 - div2 * 10);
                val2 = div2;
                chars[index++] = (char)(48 + val2);
            }

            // In reverse, copy them to result
            var halfLen = index >> 1;
            var revIdx = index - 1;
            // Digits were stored least significant first, so they are swapped end for end in
            // place.
            for (var i = 0; i < halfLen; ++i)
            {
                var tmp = chars[i];
                chars[i] = chars[revIdx];
                chars[revIdx] = tmp;
                --revIdx;
            }
            // Create the string from the array
            return new string(chars, 0, index);
        }

        public static string ZOI2DecimalString(string zoi)
        {
            try
            {
                // Example: "00000000-0000-0000-0000-0000000000ff" puts 255 in buffer[0], takes the
                // single-word fast path, gives "255", and is then padded to 36 zeros followed by
                // 255.
                var decimalGuid = GuidToDecimalString(new Guid(zoi));
                // Pads leading zeros until the result has 39 digits.
                if (decimalGuid.Length != 39)
                {
                    decimalGuid = decimalGuid.PadLeft(39, '0'); //leading 0s were deleted somewhere
                }
                return decimalGuid;
            }
            catch
            {
                // Any parse or conversion error is swallowed and turned into an empty string.
                return "";
            }
        }
    }
}
