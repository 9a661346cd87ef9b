/*
 * Code set selectors stored as the ASCII letters 'A', 'B' and 'C'.
 */
namespace miteRen.Device.Common.Emitters
{
    public enum BarcodeCode
    {
        CODE_A = 0x41, // 65
        CODE_B = 0x42, // 66
        CODE_C = 0x43  // 67
    }
}
