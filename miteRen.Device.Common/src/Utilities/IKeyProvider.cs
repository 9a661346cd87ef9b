namespace miteRen.Device.Common.Utilities;

/// <summary>
/// Provides a key of type T.
/// </summary>
public interface IKeyProvider<T>
{
    /// <summary>
    /// Key used to look up a template.
    /// </summary>
    T Key { get; }
}
