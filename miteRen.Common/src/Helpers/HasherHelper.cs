/*
 * Computes SHA-256 digests of UTF-8 encoded strings, either as raw 32-byte arrays or as
 * 64-character lowercase hex. The synchronous and stream-based asynchronous variants give
 * identical results.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace miteRen.Common.Helpers;

/**
 * Helper for various hashing needs
 */
public static class HasherHelper
{
    public static string ComputeSha256HashToString(string rawData)
    {
        // A null rawData makes the UTF-8 conversion throw before any hashing happens.
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(rawData));
        return ByteToString(bytes);
    }

    public static async Task<string> ComputeSha256HashToStringAsync(string rawData)
    {
        await using var stream = new MemoryStream(Encoding.UTF8.GetBytes(rawData));
        var bytes = await SHA256.HashDataAsync(stream);
        return ByteToString(bytes);
    }

    public static byte[] ComputeSha256Hash(string rawData)
    {
        return SHA256.HashData(Encoding.UTF8.GetBytes(rawData));
    }

    public static async Task<byte[]> ComputeSha256HashAsync(string rawData)
    {
        await using var stream = new MemoryStream(Encoding.UTF8.GetBytes(rawData));
        return await SHA256.HashDataAsync(stream);
    }

    /// <summary>
    /// Formats each byte as two lowercase hex digits, so 0x0A becomes 0a and a 32-byte digest
    /// becomes 64 characters.
    /// </summary>
    private static string ByteToString(byte[] bytes)
    {
        var buff = new StringBuilder(bytes.Length * 2);
        for (var i = 0; i < bytes.Length; i++)
        {
            buff.Append(bytes[i].ToString("x2"));
        }

        return buff.ToString();
    }
}
