/*
 * Correction levels stored as the ASCII digits '0' to '3', not 0-3.
 */
namespace miteRen.Device.Common.Emitters
{
    public enum CorrectionLevel2DCode
    {
        PERCENT_7 = '0', // 48
        PERCENT_15 = '1', // 49
        PERCENT_25 = '2', // 50
        PERCENT_30 = '3'  // 51
    }
}
