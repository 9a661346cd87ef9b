/*
 * Holds certificate state and actions that derived startup components build on. It loads a
 * certificate from ICertificateProvider, reads its alias and serial number from the PKCS#12 data,
 * and asks ICertificateSelectionService whether a certificate is set and valid.
 * InitializeCertificateSelectionAsync runs the load and then the state refresh, in that order.
 * Activating the loaded certificate saves the device's configuration through MediatR, caches the
 * certificate, resets the FURS client and refreshes the state. TestCertificateAsync pings FURS and
 * refreshes the state as well.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Infrastructure.Client.Helpers;
using System.Security.Cryptography.X509Certificates;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public abstract class CertificateSelectionBase : ComponentBase
{
    [Inject]
    protected ICertificateProvider CertificateProvider { get; set; } = default!;

    [Inject]
    protected ICertificateSelectionService CertificateSelectionService { get; set; } = default!;

    [Inject]
    protected ICertificateCacheService CertificateCacheService { get; set; } = default!;

    [Inject]
    protected IFURSService FURSService { get; set; } = default!;

    [Inject]
    protected IMediator Mediator { get; set; } = default!;

    [CascadingParameter]
    public AppContextProvider AppContext { get; set; } = default!;

    /// <summary>
    /// Null until RefreshCertificateStateAsync has run.
    /// </summary>
    protected virtual CertificateValidityResponseModel? CertificateState { get; set; }
    protected string ServerCertificateAlias { get; private set; } = string.Empty;
    protected string ServerCertificateId { get; private set; } = string.Empty;
    protected FURSCertificateDto? ServerCertificate { get; private set; }

    /// <summary>
    /// True only after a load that found and parsed a certificate, because every failure path
    /// resets all three members.
    /// </summary>
    protected bool HasServerCertificate => ServerCertificate != null &&
                                           !string.IsNullOrEmpty(ServerCertificateAlias) &&
                                           !string.IsNullOrEmpty(ServerCertificateId);

    /// <summary>
    /// The current device's flag wins when a device is present; otherwise the state's ServerCert is
    /// used, and false when both are missing. E.g. no device and ServerCert true gives true.
    /// </summary>
    protected bool UsesServerCertificate => AppContext.Context.CurrentPosDevice?.UsesServerCertificate ?? CertificateState?.ServerCert ?? false;

    protected async Task InitializeCertificateSelectionAsync()
    {
        await LoadServerCertificateAsync();
        await RefreshCertificateStateAsync();
    }

    protected async Task LoadServerCertificateAsync()
    {
        ServerCertificate = await CertificateProvider.GetCertFromParams();
        // Cleared before parsing so values from an earlier load cannot outlive a lookup that now
        // returns null.
        ServerCertificateAlias = string.Empty;
        ServerCertificateId = string.Empty;

        if (ServerCertificate == null)
        {
            return;
        }

        try
        {
            var password = CertificateHelper.GetPass(ServerCertificate, true);
            // Disposed at the end of the try block, since only the name and serial number strings
            // are kept.
            using var cert = X509CertificateLoader.LoadPkcs12(ServerCertificate.CertData, password, X509KeyStorageFlags.DefaultKeySet);
            ServerCertificateAlias = !string.IsNullOrEmpty(cert.FriendlyName)
                ? cert.FriendlyName
                : CertificateHelper.GetCertificateName(cert);
            ServerCertificateId = cert.SerialNumber;
        }
        catch
        {
            ServerCertificate = null;
            ServerCertificateAlias = string.Empty;
            ServerCertificateId = string.Empty;
        }
    }

    protected async Task RefreshCertificateStateAsync()
    {
        CertificateState = await CertificateSelectionService.IsCertificateSetAndValid();
        // Goes through InvokeAsync because the refresh may finish outside the renderer's
        // synchronization context.
        await InvokeAsync(StateHasChanged);
    }

    protected async Task<bool> ActivateServerCertificateAsync()
    {
        if (!HasServerCertificate || ServerCertificate == null)
        {
            return false;
        }

        // Saved first, so a failed save throws before the cache or client is touched.
        await SaveCertificateConfigurationAsync(ServerCertificateId, true);

        var password = CertificateHelper.GetPass(ServerCertificate, true);
        // This instance is not disposed here because it is handed to CertificateCacheService.
        var certificate = X509CertificateLoader.LoadPkcs12(ServerCertificate.CertData, password, X509KeyStorageFlags.DefaultKeySet);
        CertificateCacheService.SetCertificate(certificate, ServerCertificateAlias, true);
        FURSService.ResetClient();
        await RefreshCertificateStateAsync();
        return true;
    }

    protected async Task<bool> TestCertificateAsync()
    {
        // The state is refreshed whether or not the ping succeeds; if Ping throws, no refresh
        // happens.
        var pingSucceeded = await FURSService.Ping();
        await RefreshCertificateStateAsync();
        return pingSucceeded;
    }

    protected async Task SaveCertificateConfigurationAsync(string certificateId, bool usesServerCertificate = false)
    {
        // Throws when the app context has no current POS device.
        var currentPosDevice = AppContext.Context.CurrentPosDevice ?? throw new InvalidOperationException("Current POS device is not available.");

        var command = new AddCertificateConfigCommand
        {
            CertificateID = certificateId,
            UsesServerCertificate = usesServerCertificate,
            CompanyID = currentPosDevice.CompanyID,
            BusinessPremiseID = currentPosDevice.BusinessPremiseID,
            ElectronicDeviceID = currentPosDevice.ElectronicDeviceID
        };

        var result = await Mediator.Send(command);
        // A failed command or a false Data result throws with ErrorLines, which reaches callers
        // such as ActivateServerCertificateAsync.
        if (!result.Succeeded || !result.Data)
        {
            throw new InvalidOperationException(result.ErrorLines);
        }
    }
}
