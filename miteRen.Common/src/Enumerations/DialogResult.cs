/*
 * Dialog outcomes: seven carry a dr prefix and five an mr prefix; drNone, value 0, is the default.
 */
namespace miteRen.Common.Enumerations
{
    public enum DialogResult
    {
        drNone,
        drYes,
        drNo,
        drOk,
        drCancel,
        drPositive,
        mrNeutral,
        mrNegative,
        mrCustom1,
        mrCustom2,
        mrCustom3,
        drConfigChanged
    }
}
