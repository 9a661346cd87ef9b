namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    public static class Ops
    {
        public static readonly byte Initialize = 0x40;                          // '@'
        public static readonly byte EnableDisable = 0x3D;                       // '='
        public static readonly byte PaperCut = 0x56;                            // 'V'
        public static readonly byte CashDrawerPulse = 0x70;                     // 'p'
        /// <summary>
        /// This is the 'S' byte that follows Cmd.ESC; the fields are separate, so changing one
        /// leaves the other.
        /// </summary>
        public static readonly byte StandardMode = 0x53;                        // 'S'
    }
}
