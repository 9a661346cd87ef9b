namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// Devices are numbered from 1; UNDEFINED (0) is the unset value.
    /// </summary>
    public enum PosDeviceType
    {
        UNDEFINED = 0,
        Undefined = UNDEFINED,
        Printer = 1,
        BarcodeReader = 2,
        POSDisplay = 3,
        POSTerminal = 4,
        POSCommon = 5,
        RollerblindStore = 6
    }
}
