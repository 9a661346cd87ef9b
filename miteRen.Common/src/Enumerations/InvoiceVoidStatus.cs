namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Voiding is 2 and Voided is 1; don't compare statuses by magnitude.
    /// </summary>
    public enum InvoiceVoidStatus
    {
        NotVoided = 0,
        Voided = 1,
        Voiding = 2,
        // Locked: paying it needs a supervisor's authorization.
        OCLocked = 3
    }
}
