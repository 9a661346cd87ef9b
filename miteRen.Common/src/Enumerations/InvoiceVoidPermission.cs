/*
 * Void permission levels: NotAllowed 0, AllowedToday 1, Allowed 2.
 */
namespace miteRen.Common.Enumerations
{
    public enum InvoiceVoidPermission
    {
        NotAllowed = 0,
        AllowedToday = 1,
        Allowed = 2
    }
}
