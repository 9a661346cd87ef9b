/*
 * Column kinds, from buttons to numeric, currency and date; None is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum ColumnType
    {
        None,
        Button,
        Enter,
        AddRemove,
        Percentage,
        Decimal,
        Currency,
        Custom,
        Date
    }
}
