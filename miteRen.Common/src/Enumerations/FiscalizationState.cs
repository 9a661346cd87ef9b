namespace miteRen.Common.Enumerations
{
    public enum FiscalizationState
    {
        /// <summary>
        /// The only negative member; zero, FullFiscalization, is the default.
        /// </summary>
        FullPaymentFiscalization = -1,
        /// <summary>
        /// Invoice not fiscalized
        /// </summary>
        FullFiscalization = 0,

        /// <summary>
        /// Invoice fiscalized
        /// </summary>
        Fiscalized = 1,

        /// <summary>
        /// Fiscalized invoice whose data (payment method, buyer) changed and must be reported again
        /// </summary>
        DataChangePending = 2,
        NotConfirmed = 3
    }
}
