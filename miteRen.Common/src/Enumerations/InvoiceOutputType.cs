namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Print is 0, the default for an unset output type.
    /// </summary>
    public enum InvoiceOutputType
    {
        Print,
        Email,
        PDF,
        Ask,
        // No output chosen (the selection dialog was cancelled).
        None
    }
}
