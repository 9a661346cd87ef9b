namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// How a customer's discount is used (CommonParamModel.LegalPersonDiscountMode, an int).
    /// </summary>
    public enum LegalPersonDiscountMode
    {
        None = 0,
        // The customer discount is applied on the invoice items.
        ItemDiscount = 1,
        // The customer discount is offered for the invoice head.
        OfferDiscount = 2
    }
}
