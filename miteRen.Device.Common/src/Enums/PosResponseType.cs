namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// Values are sparse and not in numeric order. ExtendedHold (0x19) sits between Cancel (0x18)
    /// and ExtendedError (0x1A).
    /// </summary>
    public enum PosResponseType
    {
        Answer = 0x0A,           // IO answers
        Hold = 0x14,             // IO sends event to container (waits response)
        ExtendedHold = 0x19,      // IO sends event to container (no response)
        Error = 0x16,            // IO sends error to container
        ExtendedError = 0x1A,     // IO sends error to container (no response)
        Cancel = 0x18,           // IO sends cancel request
        CardData = 0x1E          // IO sends request for card data
    }
}
