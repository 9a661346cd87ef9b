/*
 * Booking types with fixed, gapped codes 0, 1, 2, 5 and 20.
 */
namespace miteRen.Common.Enumerations
{
    public enum RegisterEntryBookingType
    {
        Manual = 0,
        WholesaleInvoice = 1,
        Invoice = 2,
        Expense = 5,
        GiftCard = 20
    }
}
