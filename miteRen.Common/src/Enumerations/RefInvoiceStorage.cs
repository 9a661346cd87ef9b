/*
 * Where a reference invoice is kept: on the device or in the invoice book.
 */
namespace miteRen.Common.Enumerations
{
    public enum RefInvoiceStorage
    {
        Device,
        InvoiceBook
    }
}
