/*
 * Image command bytes. In ESC/POS they combine as GS ( L and GS 8 L, while 'v' starts the older GS
 * v 0 raster command.
 */
namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    public static class Images
    {
        // Image print mode
        public static readonly byte ImageCmdParen = 0x28;  // '('
        public static readonly byte ImageCmdLegacy = 0x76; // 'v'
        public static readonly byte ImageCmd8 = 0x38;      // '8'
        public static readonly byte ImageCmdL = 0x4C;      // 'L'
    }
}
