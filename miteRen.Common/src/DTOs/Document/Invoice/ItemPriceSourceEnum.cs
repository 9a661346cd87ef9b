namespace miteRen.Common.DTOs.Document.Invoice
{
    /// <summary>
    /// Explicit values 0 to 4; FromPricelist is the default.
    /// </summary>
    public enum ItemPriceSourceEnum
    {
        FromPricelist = 0,
        ManuallyEntered = 1,
        SmallAdjustment = 2,
        ComponentItems = 3,
        LegalPerson = 4,
        // Price or discount read from a scale.
        Scale = 5,
        // The discount given on the incoming item itself.
        InvoiceItem = 6,
        // Price and discount copied from a source document.
        Document = 7
    }
}
