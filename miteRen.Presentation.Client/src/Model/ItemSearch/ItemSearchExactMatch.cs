/*
 * Finds the ids of items whose identifiers equal a search query exactly, with surrounding spaces
 * trimmed and case ignored under the invariant culture. The generic method takes selectors, so any
 * item type can supply its id and its identifiers, and the EAN method applies the same comparison
 * to EAN code records. Both start from one gate: a null, blank or whitespace-only query, or one
 * containing '*' or "//", yields no ids at all.
 */
using miteRen.Common.DTOs;

namespace miteRen.Presentation.Client.Model.ItemSearch;

internal static class ItemSearchExactMatch
{
    public static HashSet<string> FindItemIds<T>(
        string? query,
        IEnumerable<T> items,
        Func<T, string?> itemIdSelector,
        Func<T, IEnumerable<string?>> identifierSelector)
    {
        string normalizedQuery = query?.Trim() ?? string.Empty;
        // The set ignores case, so ids "AB1" and "ab1" from two matching items count once.
        HashSet<string> matchedItemIds = new(StringComparer.InvariantCultureIgnoreCase);

        if (string.IsNullOrEmpty(normalizedQuery) ||
            normalizedQuery.Contains('*') ||
            normalizedQuery.Contains("//"))
        {
            return matchedItemIds;
        }

        foreach (T item in items)
        {
            // Both sides are trimmed, so query " abc " matches identifier "ABC ". A null
            // identifier never matches, because the query is non-empty by this point.
            bool identifierMatches = identifierSelector(item)
                .Any(identifier => string.Equals(identifier?.Trim(), normalizedQuery, StringComparison.InvariantCultureIgnoreCase));

            if (!identifierMatches)
            {
                continue;
            }

            // An item that matches but has a null or empty id adds nothing.
            string? itemId = itemIdSelector(item);
            if (!string.IsNullOrEmpty(itemId))
            {
                matchedItemIds.Add(itemId);
            }
        }

        return matchedItemIds;
    }

    public static IEnumerable<string> FindEanItemIds(
        string? query,
        IEnumerable<EANCodeDto> eanCodes)
    {
        string normalizedQuery = query?.Trim() ?? string.Empty;
        if (string.IsNullOrEmpty(normalizedQuery) ||
            normalizedQuery.Contains('*') ||
            normalizedQuery.Contains("//"))
        {
            return Array.Empty<string>();
        }

        // This result is lazy and not de-duplicated: the filter reruns on every enumeration, and
        // an item with two matching EAN codes yields its code twice.
        return eanCodes
            .Where(ean => string.Equals(ean.EANCode?.Trim(), normalizedQuery, StringComparison.InvariantCultureIgnoreCase))
            .Select(ean => ean.ItemCode)
            .Where(itemId => !string.IsNullOrEmpty(itemId));
    }
}
