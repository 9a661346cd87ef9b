/*
 * Feed and line-spacing bytes; only Linefeed acts alone, and the rest follow the ESC prefix in
 * ESC/POS.
 */
namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    public static class Whitespace
    {
        // Whitespace
        public static readonly byte Linefeed = 0x0A;      // '\n'
        public static readonly byte FeedLines = 0x64;     // 'd'
        public static readonly byte FeedLinesReverse = 0x65; // 'e'
        public static readonly byte FeedDots = 0x4A;      // 'J'
        /// <summary>
        /// Takes no count byte, unlike 'd', 'e', 'J' and '3'.
        /// </summary>
        public static readonly byte ResetLineSpacing = 0x32; // '2'
        public static readonly byte LineSpacingInDots = 0x33; // '3'
    }
}
