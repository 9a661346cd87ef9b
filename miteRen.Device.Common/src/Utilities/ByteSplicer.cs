/*
 * Concatenates byte arrays in argument order into one new array and skips null entries, so
 * Combine(a, null, b) yields a followed by b.
 */
namespace miteRen.Device.Common.Utilities;

public static class ByteSplicer
{
    public static byte[] Combine(params byte[][] byteArrays)
    {
        var builder = new ByteArrayBuilder();
        foreach (var b in byteArrays)
        {
            if (b != null)
            {
                builder.Append(b);
            }
        }

        return builder.ToArray();
    }
}
