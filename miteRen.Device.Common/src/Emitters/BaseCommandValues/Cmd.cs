namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    /// <summary>
    /// These are prefix bytes.
    /// </summary>
    public static class Cmd
    {
        public static readonly byte ESC = 0x1B;
        public static readonly byte GS = 0x1D;
        public static readonly byte DLE = 0x10;
    }
}
