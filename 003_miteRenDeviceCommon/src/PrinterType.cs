namespace miteRen.Device.Common
{
    /// <summary>
    /// There is no 0 member, so default(PrinterType) matches no printer type.
    /// </summary>
    public enum PrinterType
    {
        EPSON = 1,

        CUSTOM = 2,

        EPSONESC = 3,

        CUSTOMESC = 4,
    }
}
