/*
 * Combinable text styles, one bit each, with bit positions in the trailing comments. For example,
 * Bold | Underline is 8 + 128 = 136.
 */
using System;

namespace miteRen.Device.Common.Emitters
{
    [Flags]
    public enum PrintStyle
    {
        None = 0,

        FontB = 1 << 0,         // 0
        Proportional = 1 << 1,  // 1
        Condensed = 1 << 2,     // 2
        Bold = 1 << 3,          // 3
        DoubleHeight = 1 << 4,  // 4
        DoubleWidth = 1 << 5,   // 5
        Italic = 1 << 6,        // 6
        Underline = 1 << 7      // 7
    }
}
