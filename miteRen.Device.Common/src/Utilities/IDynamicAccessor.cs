namespace miteRen.Device.Common.Utilities;

/// <summary>
/// Per-type accessor handed out by DynamicAccessorFactory.
/// </summary>
public interface IDynamicAccessor
{
    Type Type { get; }
}
