/*
 * Like PaymentMethod without PosTerminal, so Other is 2 here, not 3.
 */
namespace miteRen.Common.Enumerations
{
    public enum PaymentMethodType
    {
        Cash,
        Card,
        Other
    }
}
