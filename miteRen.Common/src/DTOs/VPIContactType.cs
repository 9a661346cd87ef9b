/*
 * Contact kinds with explicit, non-consecutive values 1, 3, 4 and 6.
 */
namespace miteRen.Common.DTOs
{
    public enum VPIContactType
    {
        Phone = 1,
        Fax = 3,
        Email = 4,
        GSM = 6, // mobile phone
    }
}
