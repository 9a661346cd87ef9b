namespace miteRen.Device.Common.Utilities;

/// <summary>
/// A keyed collection: Contains, Add and lookup by key.
/// </summary>
public class HybridCollection<TKey, TValue> where TKey : notnull
{
    private readonly Dictionary<TKey, TValue> _items = new();

    public bool Contains(TKey key) => _items.ContainsKey(key);

    public void Add(TKey key, TValue value) => _items.Add(key, value);

    public TValue this[TKey key] => _items[key];
}
