/*
 * Lets the user pick the certificate this POS device uses, either the server certificate or one
 * from the Windows personal store, and shows it as a caption. After the first render it clears
 * local overrides and runs the base class initialization. It then either labels the server
 * certificate or asks MediatR for the device's stored certificate ID and finds that ID in the
 * store. A pick from the dialog saves the ID, refreshes the state, updates the certificate
 * provider and raises CertStateChanged. CertState backs the base class's CertificateState, so the
 * parent parameter and the base class share one value.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MediatR;
using miteRen.Common;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Device.Common.Model.Certificate;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public partial class CertificateSelectionContainer : CertificateSelectionBase
{
    [Inject] private ISDialogService DialogService { get; set; } = null!;
    [Inject] private ICommonParametersLoader ParameterLoader { get; set; } = null!;
    [Inject] private CommonLocalizer LocCommon { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    [Parameter] public string Width { get; set; } = "100%";
    [Parameter] public string MaxWidth { get; set; } = "100%";

    [Parameter] public CertificateValidityResponseModel? CertState { get; set; }
    [Parameter] public EventCallback CertStateChanged { get; set; }

    public string CertificateCaption { get; set; } = string.Empty;
    public string ServerCertID => ServerCertificateId;
    public string ServerCertAlias => ServerCertificateAlias;
    private string CertificateDetailsAliasOverride { get; set; } = string.Empty;

    /// <summary>
    /// Reads and writes go straight to the CertState parameter, so whatever the base class assigns
    /// here is what the parent gets through CertStateChanged.
    /// </summary>
    protected override CertificateValidityResponseModel? CertificateState
    {
        get => CertState;
        set => CertState = value;
    }

    /// <summary>
    /// Null means no local override, so the details follow CertState.ServerCert.
    /// CertificateSelected sets it to false as soon as a local certificate is picked, so the
    /// details stop showing the server certificate before the state refresh finishes.
    /// </summary>
    private bool? CertificateDetailsServerCertOverride { get; set; }

    private bool CertificateDetailsServerCert =>
        CertificateDetailsServerCertOverride ?? CertState?.ServerCert ?? false;

    private string CertificateDetailsAlias
    {
        get
        {
            // Alias order: the explicit override, then the server alias when the server
            // certificate applies, then CertState's alias, then empty. For example, after picking
            // "Till 1" the alias is "Till 1" whatever CertState holds.
            if (string.IsNullOrEmpty(CertificateDetailsAliasOverride))
                return CertificateDetailsServerCert ? ServerCertAlias : CertState?.CertificateAlias ?? string.Empty;

            return CertificateDetailsAliasOverride;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Initialization runs once, after the first render, so that render shows an empty caption
        // until the certificate is loaded.
        if (firstRender)
        {
            await InitializeCert();
        }
    }

    private async Task InitializeCert()
    {
        if (CertificateSelectionService != null && CertificateSelectionService != null)
        {
            // The overrides are reset so the details come from the CertState that the base class
            // initialization loads next.
            CertificateDetailsServerCertOverride = null;
            CertificateDetailsAliasOverride = string.Empty;
            await InitializeCertificateSelectionAsync();

            if (CertState != null)
            {
                if (CertState.ServerCert)
                {
                    CertificateCaption = Loc.GetCertificateUsingServerCert() + ": " + ServerCertAlias;
                }
                else
                {
                    await LoadCertificate();
                }
            }
        }
    }


    /// <summary>
    /// Set only by LoadCertificateById when a serial number matches. Until then it stays null, and
    /// GetLoadedWindowsCertificate returns null.
    /// </summary>
    private X509Certificate2? certWindows = null;

    public Task<X509Certificate2?> GetLoadedWindowsCertificate()
    {
        return Task.FromResult(certWindows);
    }

    private async Task PingServer()
    {
        // Does nothing if any of the three services is missing. Otherwise the message box shows a
        // success or failure text followed by FURSService's message.
        if (FURSService != null && DialogService != null && CertificateSelectionService != null)
        {
            var isOk = await TestCertificateAsync();
            if (isOk)
                await DialogService.ShowMessageBox(
                    Loc.GetSettingsFURSPing(),
                    Loc.GetSettingsFURSSuccess() + " \n" + FURSService.Message);
            else
                await DialogService.ShowMessageBox(
                    Loc.GetSettingsFURSPing(),
                    Loc.GetSettingsFURSFail() + " \n" + FURSService.Message);
        }
    }

    private async Task SetServerCertificate()
    {
        var changed = await ActivateServerCertificateAsync();
        // Only a true result reloads the certificate, re-renders and notifies the parent. False or
        // null leaves everything as it was.
        if (changed == true)
        {
            await InitializeCert();
            await InvokeAsync(StateHasChanged);
            await CertStateChanged.InvokeAsync();
        }
    }


    /// <summary>
    /// Scans the current user's personal store for a certificate whose serial number equals Id. The
    /// first match is kept in certWindows, becomes the caption and is put in the cache service with
    /// false. If nothing matches, nothing changes. Errors on a single certificate are swallowed,
    /// but a failure to open the store is rethrown as a UserFriendlyException with a localized
    /// text.
    /// </summary>
    public void LoadCertificateById(string Id)
    {
        var certList = new List<PosCertificateItem>();
        try
        {
            var store = new System.Security.Cryptography.X509Certificates.X509Store(
                System.Security.Cryptography.X509Certificates.StoreName.My);
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
            var collection = store.Certificates;
            foreach (var cert in store.Certificates)
            {
                try
                {
                    var item = new PosCertificateItem
                    {
                        Id = cert.SerialNumber,
                        Name = GetCertNameFromSubject(cert.Subject)
                    };
                    // This is an exact, case-sensitive string comparison, so Id must use the same
                    // hex form as SerialNumber.
                    if (item.Id == Id)
                    {
                        certWindows = cert;
                        CertificateCaption = item.Name;
                        CertificateCacheService.SetCertificate(cert, item.Name, false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
        catch (System.Exception e)
        {
            throw new UserFriendlyException(e.Message, Loc.GetCertificateErrorReading());
        }
    }

    public async Task LoadCertificate()
    {
        // Does nothing without a current POS device. The command looks the certificate up by
        // company, business premise and electronic device.
        if (AppContext != null && AppContext.Context != null && AppContext.Context.CurrentPosDevice != null &&
            Mediator != null)
        {
            var request = new GetCertificateIdCommand
            { 
                CompanyID = AppContext.Context.CurrentPosDevice.CompanyID,
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };

            var result = await Mediator.Send(request);
            if (!result.Succeeded)
            {
                // A failed lookup throws with the error lines instead of leaving the caption
                // stale.
                throw new Exception(result.ErrorLines);
            }

            if (!string.IsNullOrEmpty(result.Data))
            {
                // The caption first shows the raw ID. LoadCertificateById replaces it with the
                // subject name if the store has a match. For example, ID "1A2B" with subject
                // "CN=Shop, O=X" ends as "Shop".
                CertificateCaption = result.Data;

                LoadCertificateById(result.Data);

                await InvokeAsync(StateHasChanged);
            }
        }
    }


    public async Task CertificateSelected(PosCertificateItem certificate)
    {
        if (AppContext != null && AppContext.Context != null && AppContext.Context.CurrentPosDevice != null)
        {
            var selectedID = string.Empty;

            // A null pick clears the caption and the overrides, and still goes on to save an empty
            // ID.
            if (certificate == null)
            {
                CertificateCaption = Loc.GetCertificateNotSelected();
                selectedID = string.Empty;
                CertificateDetailsServerCertOverride = null;
                CertificateDetailsAliasOverride = string.Empty;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // Assigned inside InvokeAsync so the fields and the re-render are updated on the
                // renderer's context. selectedID is captured by the lambda and read again after
                // the await.
                await InvokeAsync(() =>
                {
                    selectedID = certificate.Id;
                    CertificateCaption = certificate.Name ?? string.Empty;
                    CertificateDetailsServerCertOverride = false;
                    // Uses the ID as the alias when the certificate has no name.
                    CertificateDetailsAliasOverride = string.IsNullOrEmpty(CertificateCaption)
                        ? selectedID ?? string.Empty
                        : CertificateCaption;
                    StateHasChanged();
                });
            }

            if (CertificateSelectionService != null)
            {
                // Order matters: save the configuration, reload the state from it, update the
                // provider, then notify the parent, so the parent sees the new state.
                await SaveCertificateConfigurationAsync(selectedID, false);
                await RefreshCertificateStateAsync();
                await CertificateProvider.UpdateCertificate(true);
                await InvokeAsync(CertStateChanged.InvokeAsync);
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    /// <summary>
    /// Takes the CN value from a subject. "O=Shop, CN=Till 1, C=SI" becomes "CN=Till 1, C=SI" and
    /// then "Till 1". "CN=Till" with no comma gives "Till". A subject without "CN=" is returned
    /// unchanged.
    /// </summary>
    private static string GetCertNameFromSubject(string name)
    {
        if (name.Contains("CN="))
        {
            var s = name.Substring(name.IndexOf("CN=", StringComparison.Ordinal));
            if (!s.Contains(','))
                return s.Substring(3);
            return s.Substring(3, s.IndexOf(",", StringComparison.Ordinal) - 3);
        }

        return name;
    }
}
