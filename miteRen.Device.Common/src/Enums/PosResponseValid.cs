/*
 * Check outcomes numbered 0 to 3, with Invalid as the default zero.
 */
namespace miteRen.Device.Common.Enums
{
    public enum PosResponseValid
    {
        Invalid = 0x00,
        NAK = 0x01,
        IncorrectLRC = 0x02,
        Valid = 0x03
    }
}
