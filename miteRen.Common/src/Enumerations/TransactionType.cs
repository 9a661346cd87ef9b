namespace miteRen.Common.Enumerations;

public enum TransactionType
{
    Taxed = 0,
    Untaxed = 1,
    /// <summary>
    /// Values are not contiguous (2, 3 and 5 to 9 are unused), so never cast a range of integers
    /// into this enum.
    /// </summary>
    UntaxedItemEU = 4,
    UntaxedServiceEU = 10,
    Article76a = 11 //neoporezovani promet člen 76.a
}
