namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// Values are the ASCII letters M, S, K, C and I. A default of 0 matches none of them.
    /// </summary>
    public enum CardDataSource
    {
        MagneticStripe = 0x4D, // M
        SmartCard = 0x53,      // S
        ManualPANEntry = 0x4B, // K
        Contactless = 0x43,    // C
        InstantPayment = 0x49  // I
    }
}
