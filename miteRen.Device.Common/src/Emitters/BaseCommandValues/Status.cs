/*
 * Status request bytes: 'a', 'j' and 'r' are printable letters, while RealtimeStatus is the EOT
 * control byte 0x04.
 */
namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    public static class Status
    {
        public static readonly byte AutomaticStatusBack = 0x61;      // 'a'
        public static readonly byte AutomaticInkStatusBack = 0x6A;   // 'j'
        public static readonly byte RequestStatus = 0x72;            // 'r'
        public static readonly byte RealtimeStatus = 0x04;
    }
}
