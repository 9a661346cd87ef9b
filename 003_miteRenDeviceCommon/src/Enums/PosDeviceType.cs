namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// Numbered from 1, so an unset value of 0 names no device type.
    /// </summary>
    public enum PosDeviceType
    {
        Undefined = 0,
        Printer = 1,
        BarcodeReader = 2,
        POSDisplay = 3,
        POSTerminal = 4,
        POSCommon = 5,
        RollerblindStore = 6
    }
}
