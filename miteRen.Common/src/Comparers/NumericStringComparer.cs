/*
 * Orders strings as numbers when both parse as decimals, so "9" comes before "10". Otherwise it
 * compares them as ordinal case-insensitive text, where "10" comes before "9".
 */
namespace miteRen.Common.Comparers
{
    public sealed class NumericStringComparer : IComparer<string>
    {
        public int Compare(string? x, string? y)
        {
            bool xIsNumber = decimal.TryParse(x, out decimal xNum);
            bool yIsNumber = decimal.TryParse(y, out decimal yNum);

            if (xIsNumber && yIsNumber)
                return xNum.CompareTo(yNum);

            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
