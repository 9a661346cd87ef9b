namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Values of the DeliveryNoteHeadMode parameter (kept as an int); head mode 1 asks for the
    /// order book and takes its prices.
    /// </summary>
    public enum DeliveryNoteHeadType
    {
        UseOrderBookPrice = 1
    }
}
