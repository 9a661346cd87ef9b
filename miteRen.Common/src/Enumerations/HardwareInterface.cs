namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Interface a POS device is connected through; NONE is 0, the value of a device not yet
    /// configured.
    /// </summary>
    public enum HardwareInterface
    {
        NONE = 0
    }
}
