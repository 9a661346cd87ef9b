/*
 * EPSON and CUSTOM are 1-2, their ESC-suffixed forms 3-4, and zero is Undefined.
 */
namespace miteRen.Device.Common
{
    public enum PrinterType
    {
        Undefined = 0,
        EPSON = 1,

        CUSTOM = 2,

        EPSONESC = 3,

        CUSTOMESC = 4,
    }
}
