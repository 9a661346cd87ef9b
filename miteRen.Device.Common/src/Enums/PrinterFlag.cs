namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// The default 0 is miteRen, so Terminal must be set explicitly.
    /// </summary>
    public enum PrinterFlag
    {
        miteRen = 0,
        Terminal = 1
    }
}
