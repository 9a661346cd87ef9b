namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Type of a connected POS device; NONE is 0, the value of a device not yet configured.
    /// </summary>
    public enum POSDeviceType
    {
        NONE = 0
    }
}
