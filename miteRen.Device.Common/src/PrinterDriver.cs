/*
 * Driver kinds 0 to 3, with NONE as zero and the default.
 */
namespace miteRen.Device.Common
{
    public enum PrinterDriver
    {
        NONE = 0,
        ESCPOS = 1,
        WINDOWS = 2,
        DirectIO = 3,
    }
}
