/*
 * Mixed numbering: PDF417 is plain zero, while the QR models are digit characters.
 */
namespace miteRen.Device.Common.Emitters
{
    public enum TwoDimensionCodeType
    {
        PDF417 = 0,        // 0x00
        QRCODE_MODEL1 = 49,  // '1'
        QRCODE_MODEL2 = 50,  // '2'
        QRCODE_MICRO = 51    // '3'
    }
}
