namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    /// <summary>
    /// Paper-cut mode bytes: 0x00 and 0x01 cut at once, while 0x41 and 0x42 ('A' and 'B') take a
    /// following feed byte in ESC/POS.
    /// </summary>
    public static class Functions
    {
        public static readonly byte PaperCutFullCut = 0x00;
        public static readonly byte PaperCutFullCutWithFeed = 0x41;
        public static readonly byte PaperCutPartialCut = 0x01;
        public static readonly byte PaperCutPartialCutWithFeed = 0x42;
    }
}
