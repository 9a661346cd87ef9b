/*
 * Barcode symbologies numbered consecutively from 0x41 to 0x4E, the ASCII letters 'A' to 'N', with
 * fourteen members and no gaps.
 */
namespace miteRen.Device.Common.Emitters
{
    public enum BarcodeType
    {
        UPC_A = 0x41, // 65
        UPC_E = 0x42, // 66
        JAN13_EAN13 = 0x43, // 67
        JAN8_EAN8 = 0x44, // 68
        CODE39 = 0x45, // 69
        ITF = 0x46, // 70
        CODABAR_NW_7 = 0x47, // 71
        CODE93 = 0x48, // 72
        CODE128 = 0x49, // 73
        GS1_128 = 0x4A, // 74
        GS1_DATABAR_OMNIDIRECTIONAL = 0x4B, // 75
        GS1_DATABAR_TRUNCATED = 0x4C, // 76
        GS1_DATABAR_LIMITED = 0x4D, // 77
        GS1_DATABAR_EXPANDED = 0x4E // 78
    }
}
