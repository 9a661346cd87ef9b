/*
 * Maps six item kinds to one-letter string constants; the letters don't follow the names, e.g.
 * Voucher is "B".
 */
namespace miteRen.Common.DTOs
{
    public static class ItemTypeEnum
    {
        public const string Item = "A";
        public const string Service = "S";
        public const string Voucher = "B";
        public const string Compound = "N";
        public const string Advance = "V";
        public const string Material = "M";
    }
}
