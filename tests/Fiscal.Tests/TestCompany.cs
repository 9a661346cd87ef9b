using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Fiscal.Tests;

/// <summary>A company's fiscal certificate, made for the test as a PKCS#12 blob (nothing is stored).</summary>
static class TestCompany
{
    public const string Password = "test";

    public static X509Certificate2 Certificate(string subject, DateTimeOffset? validFrom = null)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var serial = RandomNumberGenerator.GetBytes(8);
        serial[0] &= 0x7F; // the FURS token header carries the serial as a long
        using var cert = request.Create(request.SubjectName, X509SignatureGenerator.CreateForRSA(key, RSASignaturePadding.Pkcs1),
            validFrom ?? DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial);
        using var withKey = cert.CopyWithPrivateKey(key);
        return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12, Password), Password, X509KeyStorageFlags.Exportable);
    }
}
