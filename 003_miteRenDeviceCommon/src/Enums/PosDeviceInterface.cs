namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// Numbered from 1, so a default of 0 matches no interface.
    /// </summary>
    public enum PosDeviceInterface
    {
        Undefined = 0,
        Serial = 1,
        Network = 2,
        RawPrinter = 3,
        Bluetooth = 4,
        App = 5,
        internal_device = 6
    }
}
