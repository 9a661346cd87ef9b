/*
 * Small adjustment handling: disabled, prompted or automatic; Disabled is the default.
 */
namespace miteRen.Common.Enumerations
{
    public enum InvoiceSmallAdjustmentMode
    {
        Disabled,
        Prompt,
        Automatic
    }
}
