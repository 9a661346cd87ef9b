/*
 * Print colors as flags; Black is 0, the default with no bit set.
 */
using System;

namespace miteRen.Device.Common.Emitters
{
    [Flags]
    public enum Color
    {
        Black = 0,
        Red = 1
    }
}
