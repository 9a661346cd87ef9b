/*
 * Produces an invoice's protective code by joining its fields into one string and signing that
 * string. The certificate comes from a cache. When the server certificate is in use and nothing is
 * cached, it is loaded from a PKCS#12 blob and then cached. A missing or expired certificate gives
 * null instead of a code. So does a certificate without a private key while the server certificate
 * is in use.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Helpers;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace miteRen.Infrastructure.Client.Services;

public class ZOIGenerator : IZOIGenerator
{
    private readonly ISignatureService _signService;
    private readonly ICertificateAliasProvider _certAlias;
    private readonly ICertificateCacheService _certificateCache;

    public ZOIGenerator(ISignatureService signService, ICertificateAliasProvider certAlias, ICertificateCacheService certificateCacheService)
    {
        _signService = signService;
        _certAlias = certAlias;
        _certificateCache = certificateCacheService;
    }

    public string GenerateZOI(ZOIGeneratorModel data)
    {
        // Blocks the calling thread until the asynchronous version finishes.
        return GenerateZOIAsync(data).GetAwaiter().GetResult();
    }

    public async Task<string> GenerateZOIAsync(ZOIGeneratorModel data)
    {
        var zoiInput = BuildZOIInput(data);

        var cert = await ResolveCertificateAsync();
        if (cert is null)
            return null!;

        // Compares local time with the certificate's expiry. Once that time has passed, no code is
        // produced.
        if (DateTime.Now > cert.NotAfter)
            return null!;

        string signature;
        // A certificate with a private key signs directly. Otherwise, when the server certificate
        // is not in use, signing goes through the configured alias.
        if (cert.HasPrivateKey)
        {
            signature = await _signService.SignZOIWithCertificate(cert, zoiInput);
        }
        else if (!_certAlias.UsingServerCertificate())
        {
            signature = await _signService.SignZOIWithSHA256(_certAlias.GetFURSCertificateAlias(), zoiInput);
        }
        else
        {
            return null!;
        }

        // The sign service's ZOI variants already give the code: the lowercase hex MD5 of the
        // signature, always 32 characters.
        return signature;
    }

    private static string BuildZOIInput(ZOIGeneratorModel data)
    {
        // Fields are joined with no separators in this fixed order. The amount always has two
        // decimals, so 12.5 becomes 12.50.
        var sb = new StringBuilder();
        sb.Append(data.VATNumber);
        sb.Append(data.IssueDateTime.ToString("dd.MM.yyyy HH:mm:ss"));
        sb.Append(data.InvoiceNumber);
        sb.Append(data.BusinessPremiseId);
        sb.Append(data.ElectronicDeviceId);
        sb.Append(data.InvoiceAmount.ToString("F2", EnCulture));
        return sb.ToString();
    }

    private async Task<X509Certificate2?> ResolveCertificateAsync()
    {
        var cached = _certificateCache.GetCertificate();
        if (cached.HasValue)
            return cached.Value.Certificate;

        // With nothing cached and no server certificate in use, there is nothing to load, so
        // generation returns null.
        if (!_certAlias.UsingServerCertificate())
            return null;

        var serverCert = await _certAlias.GetServerCertificate();
        if (serverCert is null)
            return null;

        // The stored certificate text is Base64 PKCS#12 data, opened with the password the helper
        // returns for the server record.
        var cert = X509CertificateLoader.LoadPkcs12(
            Convert.FromBase64String(serverCert.Cert),
            CertificateHelper.GetPass(serverCert, true),
            X509KeyStorageFlags.DefaultKeySet);

        _certificateCache.SetCertificate(cert, true);
        return cert;
    }

    /// <summary>
    /// A fixed culture keeps the amount's number format independent of the machine's settings.
    /// </summary>
    private static readonly CultureInfo EnCulture = CultureInfo.GetCultureInfo(1033);
}
