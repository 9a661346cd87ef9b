/*
 * Checks a certificate's validity period. Then, depending on the configured country, it checks the
 * issuer and compares the tax number in the subject with the company's VAT number. Every failed
 * check returns early with IsValid false, a localized message and the certificate's NotAfter;
 * IsValid becomes true only when the end of the try block is reached. A certificate whose issuer
 * country does not match the configured country, or a country without a branch, passes after the
 * date check alone. Any exception thrown inside is rethrown as a UserFriendlyException that
 * carries its message.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Certificate.DTOs;
using miteRen.Core.Application.Client.Services;
using System.Security.Cryptography.X509Certificates;

namespace miteRen.Infrastructure.Client.Services;
public class CertificateValidator : ICertificateValidator
{
    public CertificateValidator(ClientLocalizer loc, ICommonParametersLoader parametersLoader, ICompanyInfoProvider infoProvider)
    {
        Loc = loc;
        ParametersLoader = parametersLoader;
        InfoProvider = infoProvider;
    }

    public ClientLocalizer Loc { get; }
    public ICommonParametersLoader ParametersLoader { get; }
    public ICompanyInfoProvider InfoProvider { get; }

    public async Task<CertificateValidityDto> ValidateCertificate(X509Certificate2 certificate)
    {
        bool isValid = false;
        string errorMessage = string.Empty;
        try
        {
            // Compared with local now, because NotBefore and NotAfter are local times. A
            // certificate that is not yet valid also gets the expired message.
            if (certificate.NotBefore > DateTime.Now || certificate.NotAfter < DateTime.Now)
            {
                errorMessage = Loc.GetCertificateExpired();
                return new CertificateValidityDto()
                {
                    IsValid = isValid,
                    Message = errorMessage,
                    ExpirationDate = certificate.NotAfter
                };
            }
            // The distinguished name is split on commas into parts such as CN=... and C=...; for
            // each key, the first part containing it is used.
            var certificateIssuers = certificate.Issuer.Split(',').ToList();

            var certificateIssuerCommonName = certificateIssuers.Where(w => w.Contains("CN")).FirstOrDefault();
            var certificateIssuerCountry = certificateIssuers.Where(w => w.Contains("C=")).FirstOrDefault();

            if (ParametersLoader.CommonParameters is not null && ParametersLoader.CommonParameters.Country == Country.Slovenia && !string.IsNullOrEmpty(certificateIssuerCountry) && certificateIssuerCountry.Contains("SI"))
            {
                // The issuer common name must contain either "TAX CA" or "TAXCA", compared
                // case-insensitively under the current culture.
                if (string.IsNullOrEmpty(certificateIssuerCommonName) || (!certificateIssuerCommonName.Contains("TAX CA", StringComparison.CurrentCultureIgnoreCase) && !certificateIssuerCommonName.Contains("TAXCA", StringComparison.CurrentCultureIgnoreCase)))
                {
                    errorMessage = Loc.GetCertificateIssuerNotValid();
                    return new CertificateValidityDto()
                    {
                        IsValid = isValid,
                        Message = errorMessage,
                        ExpirationDate = certificate.NotAfter
                    };
                }
                var subjectInformations = certificate.Subject.Split(',').ToList();
                // Every subject part containing OU is a candidate. The last one that parses as an
                // int and passes ValidateVATNumber wins, and davcna stays 0 when none does.
                var taxNumber = subjectInformations.Where(w => w.Contains("OU"));

                int davcna = 0;
                foreach (var tax in taxNumber)
                {
                    int tempTax;
                    // A candidate part without '=' makes the index throw, which surfaces as the
                    // UserFriendlyException below.
                    bool successfullyParsed = int.TryParse(tax.Split('=')[1], out tempTax);

                    if (successfullyParsed && ValidationHelper.ValidateVATNumber(tempTax.ToString()))
                    {
                        davcna = tempTax;
                    }
                }
                if (InfoProvider is null)
                {
                    errorMessage = Loc.GetCertificateVATInvalid(taxNumber, "NONE FOUND");
                    return new CertificateValidityDto()
                    {
                        IsValid = isValid,
                        Message = errorMessage,
                        ExpirationDate = certificate.NotAfter
                    };
                }
                var info = await InfoProvider.GetCompanyInfo();
                if (info is null)
                {
                    errorMessage = Loc.GetCertificateVATInvalid(taxNumber, "NONE FOUND");
                    return new CertificateValidityDto()
                    {
                        IsValid = isValid,
                        Message = errorMessage,
                        ExpirationDate = certificate.NotAfter
                    };
                }
                var vatNumber = info.VATNumber;

                // The parsed number is compared by its decimal text: with davcna 12345678, the
                // company VAT number must be exactly "12345678".
                if (davcna.ToString() != vatNumber)
                {
                    errorMessage = Loc.GetCertificateVATInvalid(davcna.ToString(), vatNumber);
                    return new CertificateValidityDto()
                    {
                        IsValid = isValid,
                        Message = errorMessage,
                        ExpirationDate = certificate.NotAfter
                    };
                }
            }
            else if (ParametersLoader.CommonParameters is not null && ParametersLoader.CommonParameters.Country == Country.Croatia && !string.IsNullOrEmpty(certificateIssuerCountry) && certificateIssuerCountry.Contains("HR"))
            {
                var certificateIssuerOrganization = certificateIssuers.FirstOrDefault(w => w.Contains("O="));

                // The issuer passes if its common name contains either marker, compared
                // case-insensitively. Otherwise, the issuer organization must contain the expected
                // organization name.
                if (string.IsNullOrEmpty(certificateIssuerCommonName) || (!certificateIssuerCommonName.Contains("Fina", StringComparison.CurrentCultureIgnoreCase) && !certificateIssuerCommonName.Contains("CA", StringComparison.CurrentCultureIgnoreCase)))
                {
                    if (string.IsNullOrEmpty(certificateIssuerOrganization) || (!certificateIssuerOrganization.Contains("Financijska agencija", StringComparison.CurrentCultureIgnoreCase)))
                    {
                        errorMessage = Loc.GetCertificateIssuerNotValid();
                        return new CertificateValidityDto()
                        {
                            IsValid = isValid,
                            Message = errorMessage,
                            ExpirationDate = certificate.NotAfter
                        };
                    }
                }
                var subjectInformations = certificate.Subject.Split(',').ToList();
                // Only the first subject part containing "O=" is checked.
                var subjectOrganization = subjectInformations.FirstOrDefault(f => f.Contains("O="));

                var info = await InfoProvider.GetCompanyInfo();
                if (info is null)
                {
                    errorMessage = Loc.GetCertificateVATInvalid("NONE FOUND", "NONE FOUND");
                    return new CertificateValidityDto()
                    {
                        IsValid = isValid,
                        Message = errorMessage,
                        ExpirationDate = certificate.NotAfter
                    };
                }
                // The subject organization must contain "HR" followed by the VAT number; for
                // example, VATNumber 12345678 requires "HR12345678" somewhere in it.
                if (string.IsNullOrEmpty(subjectOrganization) || !subjectOrganization.Contains("HR" + info.VATNumber))
                {
                    errorMessage = Loc.GetCertificateVATInvalid("NONE FOUND", info.VATNumber);
                    return new CertificateValidityDto()
                    {
                        IsValid = isValid,
                        Message = errorMessage,
                        ExpirationDate = certificate.NotAfter
                    };
                }
            }
            isValid = true;
        }
        catch (Exception ex)
        {
            // Every failure, including parsing errors and provider exceptions, surfaces as one
            // user-facing reading error that keeps the original message.
            throw new UserFriendlyException(ex.Message, Loc.GetCertificateErrorReading());
        }

        return new CertificateValidityDto()
        {
            IsValid = isValid,
            Message = errorMessage,
            ExpirationDate = certificate.NotAfter
        };
    }
}
