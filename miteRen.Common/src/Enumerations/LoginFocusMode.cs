/*
 * Login focus modes: PIN, Cashier or PINMandatory; PIN is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum LoginFocusMode
    {
        PIN,
        Cashier,
        PINMandatory
    }
}
