/*
 * Marks an invoice as Local (0) or Remote (1).
 */
namespace miteRen.Common.Enumerations
{
    public enum InvoiceSource
    {
        Local = 0,
        Remote = 1
    }
}
