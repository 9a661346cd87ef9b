/*
 * Five value kinds: string, int, decimal, bool and DateTime; String is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum DataType
    {
        String,
        Int,
        Decimal,
        Bool,
        DateTime
    }
}
