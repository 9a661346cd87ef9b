namespace miteRen.Device.Common.Utilities;

/// <summary>
/// Collects byte arrays in order and joins them into one.
/// </summary>
public class ByteArrayBuilder
{
    private readonly List<byte> _bytes = [];

    public ByteArrayBuilder Append(byte[] bytes)
    {
        _bytes.AddRange(bytes);
        return this;
    }

    public byte[] ToArray() => [.. _bytes];
}
