/*
 * Holds CLR, the ASCII form-feed control byte 0x0C.
 */
namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    public static class Display
    {
        public static readonly byte CLR = 0x0C;
    }
}
