namespace miteRen.Device.Common.Emitters
{
    /// <summary>
    /// Numbered 2 to 6, so default(Size2DCode), which is 0, matches no member.
    /// </summary>
    public enum Size2DCode
    {
        TINY = 2,   // 0x02
        SMALL = 3,  // 0x03
        NORMAL = 4, // 0x04
        LARGE = 5,  // 0x05
        EXTRA = 6   // 0x06
    }
}
