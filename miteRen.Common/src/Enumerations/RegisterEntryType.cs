/*
 * Entry direction: Inflow is 1 and Expense is 2, so the default value 0 matches no member.
 */
namespace miteRen.Common.Enumerations
{
    public enum RegisterEntryType
    {
        Inflow = 1,
        Expense = 2
    }
}
