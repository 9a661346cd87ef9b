/*
 * Checks the invoice signing of SignatureServiceWindows against signatures computed here with the
 * same key. A throwaway self-signed RSA certificate is made for each test. The ZOI result must
 * equal the lowercase hex MD5 of the PKCS#1 SHA-256 signature of the UTF-8 input. The PKCS#12
 * overload must load a Base64 certificate with its password and throw a CryptographicException
 * when the password is wrong.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using miteRen.Device.Common.Services;

namespace Presentation.Tests;

/// <summary>The protective mark (ZOI) the desktop signature service gives an invoice.</summary>
public class FiscalSignatureTests
{
    private static X509Certificate2 NewCertificate(RSA key)
    {
        var request = new CertificateRequest("CN=Test Premise", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // Validity runs from one day before now to one day after, so the certificate is current
        // when the test runs.
        return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
    }

    [Fact]
    public async Task Zoi_is_the_md5_of_the_sha256_rsa_signature_as_lowercase_hex()
    {
        using var key = RSA.Create(2048);
        using var certificate = NewCertificate(key);
        const string input = "1234567802.03.2026 10:15:30123PP1POS145.20";

        var zoi = await new SignatureServiceWindows().SignZOIWithCertificate(certificate, input);

        // PKCS#1 v1.5 signing is deterministic, so the same key and input give the same bytes the
        // service hashed.
        var signature = key.SignData(Encoding.UTF8.GetBytes(input), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        Assert.Equal(Convert.ToHexString(MD5.HashData(signature)).ToLowerInvariant(), zoi);
    }

    [Fact]
    public async Task Pkcs12_overload_signs_with_the_loaded_certificate_and_password()
    {
        using var key = RSA.Create(2048);
        using var certificate = NewCertificate(key);
        var pfx = Convert.ToBase64String(certificate.Export(X509ContentType.Pkcs12, "secret"));

        var signature = await new SignatureServiceWindows().SignWithSHA256(pfx, "secret", "data");

        Assert.True(key.VerifyData(Encoding.UTF8.GetBytes("data"), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        await Assert.ThrowsAnyAsync<CryptographicException>(() => new SignatureServiceWindows().SignWithSHA256(pfx, "wrong", "data"));
    }
}
