/*
 * Lets the user pick a signing certificate from the current user's personal Windows certificate
 * store, and reports whether the device's configured certificate is set and valid.
 * SelectCertificate lists the store certificates by serial number and common name. It then shows a
 * value picker in portrait mode and a grid dialog otherwise. IsCertificateSetAndValid checks the
 * in-memory certificate cache first. On a miss, it sends a mediator query keyed by the current
 * device's business premise, electronic device and company IDs to learn which certificate is
 * configured. A server certificate is loaded from a PKCS#12 blob kept as a company parameter in
 * the local database. Any other certificate is looked up by serial number in the store and, when
 * found, placed in the cache, so later calls take the cache path.
 */
using Microsoft.AspNetCore.Components;
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.Certificate.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Certificate;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common;
using miteRen.Infrastructure.Client;
using miteRen.Infrastructure.Client.Helpers;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Startup;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Common.DTOs;
using LinqToDB.Async;
using Microsoft.Maui.Storage;

namespace miteRen.Presentation.Client.Platforms.Windows.Services;
public class WindowsCertificateSelectionService : ICertificateSelectionService
{
    public WindowsCertificateSelectionService(IPosAppContext appContext, IMediator mediator, ClientLocalizer loc, ISDialogService dialogService, FlexibleDialogService flexibleDialogService, LayoutService layoutService,
        IPosDbContextFactory dbFactory, miteRen.Core.Application.Client.Services.ICertificateValidator certificateValidator,
        miteRen.Core.Application.Client.Services.ICertificateCacheService certificateCacheService)
    {
        AppContext = appContext;
        Loc = loc;
        DialogService = dialogService;
        FlexibleDialogService = flexibleDialogService;
        LayoutService = layoutService;
        Mediator = mediator;
        DbFactory = dbFactory;
        CertificateValidator = certificateValidator;
        CertificateCacheService = certificateCacheService;
    }

    public IPosAppContext AppContext { get; }
    public ClientLocalizer Loc { get; }
    public ISDialogService DialogService { get; }
    public FlexibleDialogService FlexibleDialogService { get; }
    public LayoutService LayoutService { get; }
    public IMediator Mediator { get; }
    public IPosDbContextFactory DbFactory { get; }
    public miteRen.Core.Application.Client.Services.ICertificateValidator CertificateValidator { get; }
    public miteRen.Core.Application.Client.Services.ICertificateCacheService CertificateCacheService { get; }

    public async Task<PosCertificateItem?> SelectCertificate()
    {
        // Each item uses the certificate serial number as its Id. That Id is the key used to find
        // the chosen item after the dialog closes, and to look the certificate up again in
        // ValidateCertificate.
        var Certs = new List<PosCertificateItem>();
        try
        {
            // The single-argument constructor opens the current user's store, so only certificates
            // of the logged-in Windows account are offered. A failure to open or read the store is
            // swallowed and leaves the list empty, which then surfaces as the exception below.
            var certStore = new X509Store(StoreName.My);
            certStore.Open(OpenFlags.ReadOnly);
            var certificates = certStore.Certificates;
            foreach (var me in certStore.Certificates)
            {
                // A certificate whose subject cannot be read is skipped rather than aborting the
                // whole listing.
                try
                {
                    Certs.Add(new PosCertificateItem
                    {
                        Id = me.SerialNumber,
                        Name = GetCertNameFromSubject(me.Subject),
                    });
                }
                catch
                {
                }
            }
        }
        catch
        {
        }

        // Reached both when the store holds no certificates and when every entry failed; the
        // caller receives a localized user-facing message.
        if(Certs.Count == 0)
        {
            throw new UserFriendlyException("No valid certificates were found", Loc.GetExceptionNoValidCertificates());
        }

        // Without a dialog service no choice can be made, so the method reports no selection.
        if(DialogService == null)
        {
            return null;
        }

        if(LayoutService.Mode == ScreenMode.Portrait)
        {
            // The picker is bound to Id as the value and Name as the label, so its result Data is
            // the serial number string of the chosen row.
            var result = await FlexibleDialogService.ShowValueSelection<PosCertificateItem, string>(Loc.GetCertificateSelect(), Certs, null, nameof(PosCertificateItem.Id), nameof(PosCertificateItem.Name));

            if(result is { Cancelled: false } && result.Data is string selectedId)
            {
                // Maps the returned serial back to its item; if two certificates share a serial,
                // the first one listed wins.
                return Certs.FirstOrDefault(c => c.Id == selectedId);
            }

            return null;
        }
        
        // The grid dialog receives the full list through its GridData parameter, and Result is
        // awaited so the method resumes only once the dialog closes.
        var dialogResult = await DialogService.Show<CertificateSelectionDialog>(string.Empty,
            p =>
            {
                p.Add("GridData", Certs);
            },
            d =>
            {
                d.AddConfirmCancelButton();
            }).Result;

        if(dialogResult != null && dialogResult.HasConfirmed)
        {
            // Confirmed data is expected as a sequence of items and only its first entry is
            // returned. A multi-row selection therefore yields its first row, and data of any
            // other type gives null.
            var data = dialogResult.Data as IEnumerable<PosCertificateItem>;
            if(data != null && data.Any())
            {
                var selected = data.FirstOrDefault();
                if(selected != null)
                {
                    return selected;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the text after the first CN= up to the next comma, or to the end when no comma
    /// follows; a subject without CN= is returned whole. For example, CN=Shop One, O=Sales: CN= is
    /// at index 0, the comma is at index 11 of the cut string, and Substring(3, 8) gives Shop One.
    /// </summary>
    private static string GetCertNameFromSubject(string name)
    {
        if(name.Contains("CN="))
        {
            var cnPart = name.Substring(name.IndexOf("CN="));
            return cnPart.Contains(',') ? cnPart.Substring(3, cnPart.IndexOf(',') - 3) : cnPart.Substring(3);
        }
        return name;
    }

    /// <summary>
    /// Returns null only when the certificate query fails or yields no data; every other path
    /// returns a filled response.
    /// </summary>
    public async Task<CertificateValidityResponseModel?> IsCertificateSetAndValid()
    {
        // First: check in-memory cache
        CertificateModel? cachedCert = CertificateCacheService.GetCertificate();
        // A cached certificate skips the query and the store lookup entirely. It is always
        // reported as a non-server certificate and is revalidated on every call.
        if (cachedCert != null)
        {
            var certInfo = cachedCert.Value;
            var response = new CertificateValidityResponseModel
            {
                ServerCert = false,
                IsSet = true,
                IsValid = false,
            };

            var validity = await CertificateValidator.ValidateCertificate(certInfo.Certificate);
            response.IsValid = validity.IsValid;
            response.ExpirationDate = validity.ExpirationDate;
            response.ErrorMessage = validity.Message;
            response.CertificateId = certInfo.Certificate.SerialNumber;
            response.CertificateAlias = certInfo.Alias;
            return response;
        }

        // All three identifiers are needed to build the query, so a device missing any of them
        // counts as having no certificate set.
        if(AppContext.CurrentPosDevice == null
            || string.IsNullOrEmpty(AppContext.CurrentPosDevice.BusinessPremiseID)
            || string.IsNullOrEmpty(AppContext.CurrentPosDevice.ElectronicDeviceID)
            || string.IsNullOrEmpty(AppContext.CurrentPosDevice.CompanyID))
        {
            return new CertificateValidityResponseModel
            {
                IsSet = false,
                IsValid = false,
            };
        }

        var query = new GetCertificateQuery
        {
            BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
            ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID,
            CompanyID = AppContext.CurrentPosDevice.CompanyID
        };

        var result = await Mediator.Send(query);

        if(result is not null && result.Succeeded && result.Data is not null)
        {
            var info = result.Data;
            // An empty alias or ID means a configuration exists but names no certificate, which is
            // reported as not set.
            if(!string.IsNullOrEmpty(info.AliasOrId))
            {
                if(info.IsServerCertificate)
                {
                    return await ValidateServerCertificate(info.AliasOrId);
                }
                else
                {
                    return await ValidateCertificate(info.AliasOrId);
                }
            }

            return new CertificateValidityResponseModel
            {
                IsSet = false,
                IsValid = false,
            };
        }

        return null;
    }

    private async Task<CertificateValidityResponseModel> ValidateServerCertificate(string aliasOrId)
    {
        // Without a company ID the parameter row cannot be looked up, so the result is a server
        // certificate marked not set.
        if(AppContext.CurrentPosDevice is not null && !string.IsNullOrEmpty(AppContext.CurrentPosDevice.CompanyID))
        {
            var response = new CertificateValidityResponseModel()
            {
                ServerCert = true,
                CertificateAlias = aliasOrId
            };

            try
            {
                using PosDbContext dbContext = await DbFactory.CreateDbContextAsync();

                // The certificate is kept as JSON in the company's parameter row named
                // FURSCertificateDto. When that row is missing, IsSet is never assigned and only
                // the server flag and alias are returned.
                var certParam = await dbContext.Parameter
                    .Where(w => w.CompanyId == AppContext.CurrentPosDevice.CompanyID && w.Name == "FURSCertificateDto")
                    .FirstOrDefaultAsync();
                if(certParam != null)
                {
                    response.IsSet = true;
                    var json = JsonSerializer.Deserialize<FURSCertificateDto>(certParam.Value);
                    if(json != null)
                    {
                        var certificateData = json.CertData;
                        // An empty blob is marked set but not valid, with its own message, and no
                        // load is attempted.
                        if(certificateData.Length == 0)
                        {
                            response.ErrorMessage = "P12 certifikat ni veljaven.";
                            return response;
                        }

                        // The password comes from the stored DTO through CertificateHelper before
                        // the PKCS#12 bytes are loaded.
                        var password = CertificateHelper.GetPass(json, true);
                        var certificate = X509CertificateLoader.LoadPkcs12(certificateData, password, X509KeyStorageFlags.DefaultKeySet);
                        if(certificate is not null)
                        {
                            var validity = await CertificateValidator.ValidateCertificate(certificate);
                            response.IsValid = validity.IsValid;
                            response.ExpirationDate = validity.ExpirationDate;
                            response.ErrorMessage = validity.Message;
                            response.CertificateId = certificate.SerialNumber;
                            // The reported alias is the loaded certificate's friendly name, which
                            // replaces the stored alias assigned when the response was created.
                            response.CertificateAlias = certificate.FriendlyName;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure here, such as unreadable JSON or a wrong password, still marks the
                // certificate as set. The caller therefore sees it as configured but unusable,
                // along with the exception text.
                response.IsSet = true;
                response.IsValid = false;
                response.ErrorMessage = ex.Message;
            }

            return response;
        }

        return new CertificateValidityResponseModel()
        {
            ServerCert = true,
            IsSet = false,
            IsValid = false
        };
    }

    /// <summary>
    /// Looks the certificate up in the current user's personal store by an exact, case-sensitive
    /// match on serial number.
    /// </summary>
    private async Task<CertificateValidityResponseModel?> ValidateCertificate(string aliasOrId)
    {
        var response = new CertificateValidityResponseModel()
        {
            ServerCert = false
        };

        try
        {
            var certStore = new X509Store(StoreName.My);
            certStore.Open(OpenFlags.ReadOnly);

            var certificates = certStore.Certificates;

            var certificate = certStore.Certificates.FirstOrDefault(f => f.SerialNumber.Equals(aliasOrId));

            // When no certificate matches, IsSet and IsValid are never assigned, and no error
            // message is given.
            if(certificate != null)
            {
                response.IsSet = true;
                var validity = await CertificateValidator.ValidateCertificate(certificate);
                response.IsValid = validity.IsValid;
                response.ExpirationDate = validity.ExpirationDate;
                response.ErrorMessage = validity.Message;
                response.CertificateId = certificate.SerialNumber;
                response.CertificateAlias = certificate.FriendlyName;
                // The device's store certificate is handed on to the signing and fiscal services.
                CertificateCacheService.SetCertificate(certificate, false);
            }
        }
        catch(Exception ex)
        {
            // Store errors are reported only through the message; IsSet and IsValid are not
            // touched here.
            response.ErrorMessage = ex.Message;
        }

        return response;
    }
}
