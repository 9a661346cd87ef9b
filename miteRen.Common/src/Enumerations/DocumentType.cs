/*
 * Four document kinds; Invoice is 0, the default value.
 */
namespace miteRen.Common.Enumerations
{
    public enum DocumentType
    {
        Invoice,
        DeliveryNote,
        GiftCard,
        CreditNote
    }
}
