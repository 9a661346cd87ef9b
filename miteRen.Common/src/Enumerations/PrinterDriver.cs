namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Printer driver stored with a POS device; Escpos_CT_X is the default one.
    /// </summary>
    public enum PrinterDriver
    {
        Escpos_CT_X = 0,
        PrintRaw
    }
}
