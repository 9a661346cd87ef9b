/*
 * Tests one bit of a byte, offset 0 being the least significant; IsBitNotSet is the exact negation
 * of IsBitSet.
 */
namespace miteRen.Device.Common.Extensions;

public static class ByteExtensions
{
    public static bool IsBitSet(this byte b, int offset)
    {
        return (b & (1 << offset)) != 0;
    }

    public static bool IsBitNotSet(this byte b, int offset)
    {
        return (b & (1 << offset)) == 0;
    }
}
