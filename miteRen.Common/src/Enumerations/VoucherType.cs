/*
 * Classifies vouchers; the zero value None means no voucher type is set.
 */
namespace miteRen.Common.Enumerations;

public enum VoucherType
{
    None = 0,
    SinglePurpose = 1,
    MultiPurpose = 2,
    ServiceCard = 3
}
