namespace miteRen.Common.Models;

/// <summary>
/// A key with the value that belongs to it, for example a date with that day's entries.
/// </summary>
public class KeyValueItem<TKey, TValue>
{
    public KeyValueItem(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }

    public TKey Key { get; set; }
    public TValue Value { get; set; }
}
