namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// Interfaces are numbered from 1; UNDEFINED (0) is the unset value.
    /// </summary>
    public enum PosDeviceInterface
    {
        UNDEFINED = 0,
        Undefined = UNDEFINED,
        Serial = 1,
        Network = 2,
        RawPrinter = 3,
        Bluetooth = 4,
        App = 5,
        internal_device = 6
    }
}
