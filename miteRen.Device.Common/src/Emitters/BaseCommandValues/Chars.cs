/*
 * Command bytes that follow an ESC/POS prefix such as ESC or GS. They are static readonly rather
 * than const, so they cannot be switch case labels.
 */
namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    public static class Chars
    {
        public static readonly byte StyleMode = 0x21;        // '!'
        public static readonly byte Alignment = 0x61;        // 'a'
        public static readonly byte ReversePrintMode = 0x42; // 'B'
        public static readonly byte RightCharacterSpacing = 0x20;  // ' '
        public static readonly byte UpsideDownMode = 0x7B;   // '{'
        public static readonly byte CodePage = 0x74;         // 't'
        public static readonly byte CapitalR = 0x52;         // 'R'
        /// <summary>
        /// Unlike the single bytes above, this is a whole two-byte sequence: FS (0x1C) followed by
        /// '.'.
        /// </summary>
        public static readonly byte[] CancelKanjiCharacterMode = new byte[] { 0x1C, (byte)'.' };
        public static readonly byte Color = 0x72; // 'r'
    }
}
