/*
 * Builds QR codes with QRCoder at error-correction level Q and renders them as SVG markup,
 * optionally Base64-encoded from UTF-8 for embedding as text.
 */
using System;
using System.Text;
using QRCoder;

namespace miteRen.Common.Helpers;

/**
 * Helper for generating QR code
 */
public static class QRHelper
{
    public static string GenerateQrCodeSvg(string text)
    {
        using var qrGenerator = new QRCodeGenerator();
        using var qrCodeData = qrGenerator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q);
        using var qrCode = new SvgQRCode(qrCodeData);
        return qrCode.GetGraphic(20); // 20 px per module
    }

    public static string GenerateQrCodeBase64Svg(string text)
    {
        // Only the SVG markup is encoded; no data URL prefix is added.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(GenerateQrCodeSvg(text)));
    }
}
