/*
 * Supplies an X.509 certificate, preferring the copy in the certificate cache. Otherwise it loads
 * a PKCS#12 certificate from JSON stored in a company-scoped database parameter. Loading from the
 * parameter also fills the cache, so later calls skip the database. The alias and serial-number
 * helpers build on Get and turn any failure into an empty string.
 */
using miteRen.Core.Application.Client.Services;
using System.Security.Cryptography.X509Certificates;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;
using System.Text.Json;
using miteRen.Infrastructure.Client.Helpers;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services;
public class CertificateProvider : ICertificateProvider
{
    readonly IPosAppContext AppContext;
    readonly IPosDbContextFactory DbContext;
    readonly ICertificateCacheService CertificateCacheService;
    public CertificateProvider(IPosAppContext appContext, IPosDbContextFactory dbContext, ICertificateCacheService certificateCacheService)
    {
        AppContext = appContext;
        DbContext = dbContext;
        CertificateCacheService = certificateCacheService;
    }
    public Task<X509Certificate2> Get(bool IsPasswordEncrypted = true)
    {
        // A cached certificate is returned even if the stored parameter has changed since;
        // UpdateCertificate is the path that rereads the database.
        var cert = CertificateCacheService.GetCertificate();
        if (cert is not null)
        {
            return Task.FromResult(cert.Value.Certificate);
        }
        return GetCertificateFromParameter(IsPasswordEncrypted)!;
    }

    public async Task<string> GetFURSCertificateAlias()
    {
        try
        {
            var cert = CertificateCacheService.GetCertificate();
            // A cached model with an empty alias falls through to Get, which returns the same
            // cached certificate, and the name is then derived from it.
            if (cert is not null && !string.IsNullOrEmpty(cert.Value.Alias))
            {
                return cert.Value.Alias;
            }

            var certs = await Get(true);
            if (certs is not null)
            {

                return string.IsNullOrEmpty(certs.FriendlyName) ? CertificateHelper.GetCertificateName(certs) : certs.FriendlyName;
            }
            return "";
        }
        catch
        {
            // Any failure, such as a database error or a certificate that cannot be loaded, yields
            // an empty alias instead of an exception.
            return "";
        }
    }
    public async Task<string> GetFURSCertificateID()
    {
        try
        {
            var cert = await Get(true);
            if (cert is not null)
            {
                // SerialNumber is the certificate serial as a hexadecimal string.
                return cert.SerialNumber;
            }
            return "";
        }
        catch
        {
            return "";
        }
    }

    public async Task<FURSCertificateDto?> GetCertFromParams()
    {
        if (DbContext is null)
        {
            return null;
        }
        await using PosDbContext context = await DbContext.CreateDbContextAsync();
        if (context is not null && AppContext is not null && AppContext.CurrentPosDevice is not null)
        {
            // Reads the first parameter row whose company matches the current device and whose
            // name equals the DTO type name; its Value holds the JSON payload.
            var cert = await context.Parameter.Where(w => w.CompanyId == AppContext.CurrentPosDevice.CompanyID && w.Name == nameof(FURSCertificateDto)).FirstOrDefaultAsync();
            if (cert is not null)
            {
                // Returns the raw DTO, without resolving the password or loading the certificate.
                var paramCert = JsonSerializer.Deserialize<FURSCertificateDto>(cert.Value);
                if (paramCert is not null)
                {
                    return paramCert;
                }
            }
            return null;
        }
        return null;
    }
    public async Task UpdateCertificate(bool IsPasswordEncrypted = true)
    {
        // Forces a reload of the certificate from the database parameter and updates the cache
        var cert = await GetCertificateFromParameter(IsPasswordEncrypted);
        if (cert is not null)
        {
            // The reload has already cached the certificate; this call replaces that entry with
            // one flagged isServerCert false and re-arms the expiry timer.
            CertificateCacheService.SetCertificate(cert, false);
        }
    }
    private async Task<X509Certificate2?> GetCertificateFromParameter(bool IsPasswordEncrypted = true)
    {

        if (DbContext is null)
        {
            return null;
        }
        await using PosDbContext context = await DbContext.CreateDbContextAsync();
        if (context is not null && AppContext is not null && AppContext.CurrentPosDevice is not null)
        {
            var cert = await context.Parameter.Where(w => w.CompanyId == AppContext.CurrentPosDevice.CompanyID && w.Name == nameof(FURSCertificateDto)).FirstOrDefaultAsync();
            if (cert is not null)
            {
                var paramCert = JsonSerializer.Deserialize<FURSCertificateDto>(cert.Value);
                if (paramCert is not null)
                {
                    var certData = paramCert.CertData;
                    // GetPass uses IsPasswordEncrypted to decide how the stored password becomes
                    // the PKCS#12 password.
                    var pass = CertificateHelper.GetPass(paramCert, IsPasswordEncrypted);

                    // LoadPkcs12 throws on unreadable data or a wrong password. Get passes the
                    // exception on, while the alias and ID helpers catch it.
                    var certificate = X509CertificateLoader.LoadPkcs12(certData, pass);
                    // Caching here re-arms the expiry timer from this certificate's NotAfter.
                    CertificateCacheService.SetCertificate(certificate, true);
                    return certificate;
                }
            }
            return null;
        }
        return null;
    }
}
