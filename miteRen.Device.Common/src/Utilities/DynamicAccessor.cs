/*
 * Wraps a Type given at construction and exposes it read-only through IDynamicAccessor.
 */
namespace miteRen.Device.Common.Utilities;

public class DynamicAccessor : IDynamicAccessor
{
    public DynamicAccessor(Type type)
    {
        Type = type;
    }

    public Type Type { get; }
}
