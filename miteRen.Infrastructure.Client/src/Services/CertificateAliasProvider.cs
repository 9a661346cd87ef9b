/*
 * Reports which certificate the current POS device uses for fiscal signing, reading the alias and
 * the server-certificate flag from the device in the app context. With no context or no device it
 * returns an empty alias, false or null. For a device that uses a server certificate, the
 * certificate itself comes from the certificate provider. Private helpers look a certificate up by
 * serial number in the current user's personal store and check its issuer and the company VAT
 * number against the country parameters. Failures while reading are rethrown as
 * UserFriendlyException with a localized message.
 */
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Model.Certificate;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services;

public class CertificateAliasProvider : ICertificateAliasProvider
{
    private readonly IPosAppContext AppContext;
    private readonly ICertificateProvider CertificateProvider;
    private readonly ICompanyInfoProvider InfoProvider;
    private readonly ClientLocalizer Loc;
    private readonly ICommonParametersLoader ParametersLoader;

    public CertificateAliasProvider(IPosAppContext appContext, ICertificateProvider certificateProvider, ICompanyInfoProvider infoProvider, ClientLocalizer loc, ICommonParametersLoader parametersLoader)
    {
        AppContext = appContext;
        CertificateProvider = certificateProvider;
        InfoProvider = infoProvider;
        Loc = loc;
        ParametersLoader = parametersLoader;
    }

    /// <summary>
    /// The alias is the certificate serial number that the store lookups compare against; an empty
    /// string tells callers such as FURSService.SendInvoice that no certificate is set.
    /// </summary>
    public string GetFURSCertificateAlias()
    {
        // We don't get the stored context here, because we want the context only as the source for this
        if (AppContext.HasContext && AppContext.CurrentPosDevice != null)
            return AppContext.CurrentPosDevice.CertificateAliasID;
        else
            return "";
    }

    /// <summary>
    /// Always reports the certificate as set and valid, without loading or inspecting any
    /// certificate.
    /// </summary>
    public async Task<CertificateValidityResponseModel> IsCertificateSetAndValid()
    {
        return await Task.FromResult(new CertificateValidityResponseModel { IsSet = true, IsValid = true });
    }

    /// <summary>
    /// Walks the personal store and returns the first certificate whose serial number equals Id, or
    /// null. An exception on a single certificate skips it, and a failure to open the store becomes
    /// a UserFriendlyException.
    /// </summary>
    private X509Certificate2 LoadCert(string Id)
    {
        try
        {
            X509Store store = new X509Store(StoreName.My);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection AllPosCerts = store.Certificates;
            foreach (X509Certificate2 cert in store.Certificates)
            {
                try
                {
                    var CertificateItem = new PosCertificateItem()
                    {
                        Id = cert.SerialNumber,
                        Name = GetCertNameFromSubject(cert.Subject)
                    };

                    if (CertificateItem.Id == Id)
                    {
                        return cert;
                    }
                }
                catch
                {
                    // ignore, move on - XML exceptions, broken keys 
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            throw new UserFriendlyException(ex.Message, Loc.GetCertificateErrorReading());
        }

    }

    /// <summary>
    /// Takes the value after CN= up to the next comma: "CN=Shop, O=Firm" gives "Shop", "O=Firm,
    /// CN=Shop" gives "Shop" because no comma follows, and a subject without CN= is returned whole.
    /// </summary>
    private string GetCertNameFromSubject(string name)
    {
        if (name.Contains("CN="))
        {
            var formattedName = name.Substring(name.IndexOf("CN="), (name.Length - name.IndexOf("CN=")));
            var commonName = !(formattedName.Contains(',')) ? formattedName.Substring(3, (formattedName.Length - 3)) : formattedName.Substring(3, (formattedName.IndexOf(",") - 3));
            return commonName;
        }
        else return name;
    }
    /// <summary>
    /// Every path returns the validity flag, a localized error message and the certificate's
    /// NotAfter date, so callers can show the expiry date whichever check fails. Issuer and VAT
    /// checks run only for Slovenia or Croatia parameters with a matching issuer country; any other
    /// country, or missing parameters, passes.
    /// </summary>
    private async Task<(bool valid, string errorMessage, DateTime? expiryDate)> CheckValidity(X509Certificate2 certificate)
    {
        bool isValid = false;
        string errorMessage = string.Empty;
        try
        {
            if (certificate.NotBefore >= DateTime.Today && certificate.NotAfter <= DateTime.Today)
            {
                errorMessage = Loc.GetCertificateExpired();
                return (isValid, errorMessage, certificate.NotAfter);
            }

            // The issuer DN is split on commas, and the first part containing CN and the first
            // part containing C= are taken; either may be null.
            var issuerSplit = certificate.Issuer.Split(',').ToList();
            var commonName = issuerSplit.Where(w => w.Contains("CN")).FirstOrDefault();
            var country = issuerSplit.Where(w => w.Contains("C=")).FirstOrDefault();
            if (ParametersLoader.CommonParameters != null && ParametersLoader.CommonParameters.Country == Country.Slovenia && !string.IsNullOrEmpty(country) && country.Contains("SI"))
            {
                // Slovenian rule: the issuer common name must contain TAX CA or TAXCA, compared
                // case-insensitively under the current culture.
                if (string.IsNullOrEmpty(commonName) || (!commonName.Contains("TAX CA", StringComparison.CurrentCultureIgnoreCase) && !commonName.Contains("TAXCA", StringComparison.CurrentCultureIgnoreCase)))
                {
                    errorMessage = Loc.GetCertificateIssuerNotValid();
                    return (isValid, errorMessage, certificate.NotAfter);
                }
                
                // Each subject part containing OU is split on '='. Every value that parses as an
                // integer and passes ValidationHelper.ValidateVATNumber overwrites davcna, so the
                // last such value wins, and davcna stays 0 when none does.
                var taxNumber = certificate.Subject.Split(',').ToList().Where(w => w.Contains("OU"));
                var davcna = 0;
                foreach (var ou in taxNumber)
                {
                    var vat = 0;
                    var splitOu = ou.Split('=');

                    if (int.TryParse(splitOu[1], out vat))
                    {
                        if (ValidationHelper.ValidateVATNumber(vat.ToString()))
                            davcna = vat;
                    }
                }

                if (InfoProvider == null)
                {
                    errorMessage = Loc.GetCertificateVATInvalid();
                    return (isValid, errorMessage, certificate.NotAfter);
                }
                var info = await InfoProvider.GetCompanyInfo();
                if(info == null)
                {
                    errorMessage = Loc.GetCertificateVATInvalid();
                    return (isValid, errorMessage, certificate.NotAfter);
                }
                var vatNum = info.VATNumber;
                // The comparison is on text: an OU of 12345678 passes only when the company
                // VATNumber is exactly "12345678", and a davcna of 0 is compared as "0".
                if (davcna.ToString() != vatNum)
                {
                    errorMessage = Loc.GetCertificateVATInvalid();
                    return (isValid, errorMessage, certificate.NotAfter);
                }
            }
            else if (ParametersLoader.CommonParameters != null && ParametersLoader.CommonParameters.Country == Country.Croatia && !string.IsNullOrEmpty(country) && country.Contains("HR"))
            {
                var organization = issuerSplit.Where(w => w.Contains("O=")).FirstOrDefault();
                // The issuer is rejected only when both hold: the common name is missing or
                // contains neither Fina nor CA, and the issuer O= part is missing or contains the
                // Financijska agencija text.
                if ((string.IsNullOrEmpty(commonName) || (!commonName.Contains("Fina", StringComparison.CurrentCultureIgnoreCase) && !commonName.Contains("CA", StringComparison.CurrentCultureIgnoreCase))) && 
                    (string.IsNullOrEmpty(organization) || organization.Contains("Financijska agencija", StringComparison.CurrentCultureIgnoreCase)))
                {
                    errorMessage = Loc.GetCertificateIssuerNotValid();
                    return (isValid, errorMessage, certificate.NotAfter);
                }
                var subjectSplit = certificate.Subject.Split(',').ToList();
                var subjectOrganization = subjectSplit.FirstOrDefault(f => f.Contains("O="));
                var info = await InfoProvider.GetCompanyInfo();
                if(info == null)
                {
                    errorMessage = Loc.GetCertificateVATInvalid();
                    return (isValid, errorMessage, certificate.NotAfter);
                }
                // The subject O= part must contain HR followed by the company VATNumber; VATNumber
                // 12345678901 requires HR12345678901 in that part.
                if (string.IsNullOrEmpty(subjectOrganization) || !subjectOrganization.Contains("HR" + info.VATNumber))
                {
                    errorMessage = Loc.GetCertificateVATInvalid();
                    return (isValid, errorMessage, certificate.NotAfter);
                }
            }
            isValid = true;
        }
        catch (Exception ex)
        {
            // This also catches an OU part without '=', which fails on splitOu[1], and keeps the
            // original exception message.
            throw new UserFriendlyException(ex.Message, Loc.GetCertificateErrorReading()); 
        }
        return (isValid, errorMessage, certificate.NotAfter);
    }

    public bool UsingServerCertificate()
    {
        if (AppContext.HasContext && AppContext.CurrentPosDevice != null)
            return AppContext.CurrentPosDevice.UsesServerCertificate;
        else
            return false;
    }

    /// <summary>
    /// Only a device flagged UsesServerCertificate gets its certificate from
    /// CertificateProvider.GetCertFromParams; otherwise the task completes with null, so callers
    /// must check the result.
    /// </summary>
    public Task<FURSCertificateDto> GetServerCertificate()
    {
        if (AppContext.HasContext && AppContext.CurrentPosDevice != null && AppContext.CurrentPosDevice.UsesServerCertificate)
        {
            return CertificateProvider.GetCertFromParams()!;
        }
        else
            return Task.FromResult<FURSCertificateDto>(null!);
    }
}
