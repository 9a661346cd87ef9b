namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Values of a payment's AutoPayments, which is kept as a plain int: 0 is a manual payment,
    /// anything else came from a payment terminal.
    /// </summary>
    public static class AutoPaymentType
    {
        public const int MANUAL = 0;
    }
}
