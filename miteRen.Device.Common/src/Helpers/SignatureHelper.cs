/*
 * Signs a text with the RSA private key of a certificate using PKCS#1 v1.5 padding, choosing the
 * hash from the key size when none is given. The first two methods verify their own signature with
 * the same key before returning it, as text or as raw bytes, and throw if verification fails; the
 * third signs ASCII bytes without that check. None of them awaits unfinished work, so each runs
 * synchronously despite returning a Task.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace miteRen.Device.Common.Helpers;

public static class SignatureHelper
{
    /// <summary>
    /// With zoi set, the result is the MD5 of the signature as 32 lowercase hex digits; otherwise
    /// it is every signature byte as uppercase hex pairs joined by hyphens, like "1F-A0-...".
    /// </summary>
    public static async Task<string> SignWithCertificateDecoded(X509Certificate2 certificate, string StringToSign, HashAlgorithmName? alg = null, bool zoi = false)
    {
        await Task.Delay(0);
        if (certificate == null)
            throw new Exception("Certificate not found!");

        var rsa = certificate.GetRSAPrivateKey();
        if (rsa == null)
            throw new Exception("Certificate private key invalid!");

        // KeySize is in bits, so a 2048-bit key falls through to SHA256; passing alg skips this
        // choice entirely.
        alg ??= rsa.KeySize switch
        {
            128 => HashAlgorithmName.SHA1,
            384 => HashAlgorithmName.SHA384,
            512 => HashAlgorithmName.SHA512,
            _ => HashAlgorithmName.SHA256
        };

        var stringToSign = StringToSign;

        var data = Encoding.UTF8.GetBytes(stringToSign);
        var signature = rsa.SignData(data, alg.Value, RSASignaturePadding.Pkcs1);
        // The signature is checked against the same data and hash before it is returned; a false
        // result leads to the exception at the end.
        var verified = rsa.VerifyData(data, signature, alg.Value, RSASignaturePadding.Pkcs1);
        if (verified && zoi)
        {
            return BitConverter.ToString(MD5.HashData(signature)).Replace("-", "").ToLower();
        }
        else if (verified)
            return BitConverter.ToString(signature);
        else
            throw new Exception("Cannot verify signature!");
    }

    /// <summary>
    /// Same null checks, hash choice and self-verification as SignWithCertificateDecoded, but the
    /// raw signature bytes are returned.
    /// </summary>
    public static async Task<byte[]> SignWithCertificate(X509Certificate2 certificate, string StringToSign, HashAlgorithmName? alg = null)
    {
        await Task.Delay(0);
        if (certificate == null)
            throw new Exception("Certificate not found!");

        var rsa = certificate.GetRSAPrivateKey();
        if (rsa == null)
            throw new Exception("Certificate private key invalid!");

        alg ??= rsa.KeySize switch
        {
            128 => HashAlgorithmName.SHA1,
            384 => HashAlgorithmName.SHA384,
            512 => HashAlgorithmName.SHA512,
            _ => HashAlgorithmName.SHA256
        };

        var stringToSign = StringToSign;

        var data = Encoding.UTF8.GetBytes(stringToSign);
        var signature = rsa.SignData(data, alg.Value, RSASignaturePadding.Pkcs1);
        var verified = rsa.VerifyData(data, signature, alg.Value, RSASignaturePadding.Pkcs1);
        if (verified)
        {
            return signature;
        }
        else
            throw new Exception("Cannot verify signature!");
    }

    /// <summary>
    /// Unlike SignWithCertificate, the text is encoded as ASCII, which turns characters outside
    /// ASCII into '?', and the signature is not verified; for ASCII-only text both return the same
    /// bytes, since UTF-8 and ASCII agree there and PKCS#1 v1.5 signing is deterministic.
    /// </summary>
    public static async Task<byte[]> ParseWithCertificate(X509Certificate2 certificate, string StringToParse, HashAlgorithmName? alg = null)
    {
        if (certificate == null)
            throw new Exception("Certificate not found!");

        RSA? rsa = certificate.GetRSAPrivateKey();
        if (rsa == null)
            throw new Exception("Certificate private key invalid!");

        alg ??= rsa.KeySize switch
        {
            128 => HashAlgorithmName.SHA1,
            384 => HashAlgorithmName.SHA384,
            512 => HashAlgorithmName.SHA512,
            _ => HashAlgorithmName.SHA256
        };

        await Task.CompletedTask;
        return rsa.SignData(Encoding.ASCII.GetBytes(StringToParse), alg.Value, RSASignaturePadding.Pkcs1);
    }
}
