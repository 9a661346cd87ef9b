/*
 * Payment methods: Cash, Card, PosTerminal or Other; Cash is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum PaymentMethod
    {
        Cash,
        Card,
        PosTerminal,
        Other
    }
}
