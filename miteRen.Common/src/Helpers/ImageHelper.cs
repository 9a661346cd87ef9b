/*
 * Detects an image format from the array's leading signature bytes and wraps the bytes in a Base64
 * data URL of that MIME type. It returns null for empty input or an unrecognised format.
 */
using System;

namespace miteRen.Common.Helpers;

/**
 * Helper for byte[]-Image
 * info: https://en.wikipedia.org/wiki/List_of_file_signatures
 */
public static class ImageHelper
{
    public static string GetDataUrl(byte[] image)
    {
        if (image == null || image.Length <= 0) return null;

        var span = new ReadOnlySpan<byte>(image);
        string type = null;

        // Checks run in order and the first match wins; WebP needs at least 12 bytes because its
        // tag sits at offset 8, after RIFF.
        if (span.StartsWith(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A })) type = "image/png";
        else if (span.StartsWith(new byte[] { 0xFF, 0xD8, 0xFF })) type = "image/jpeg";
        else if (span.StartsWith("GIF87a"u8) || span.StartsWith("GIF89a"u8)) type = "image/gif";
        else if (span.Length >= 12 && span.StartsWith("RIFF"u8) && span.Slice(8, 4).SequenceEqual("WEBP"u8))
            type = "image/webp";
        else if (span.StartsWith("BM"u8)) type = "image/bmp";
        

        if (type is null) 
            return null;

        return $"data:{type};base64,{Convert.ToBase64String(image)}";
    }
}
