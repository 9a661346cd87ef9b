/*
 * Lets the user pick a signing certificate for the current POS device and stores that choice
 * through MediatR commands. The shown text starts as the localized not-selected message. After the
 * first render the stored certificate ID is fetched and handed to the selection button. Picking or
 * clearing a certificate updates the text and sends the new ID, or an empty one, with the device's
 * company, premise and device IDs. Failed command results are raised as exceptions, and
 * TestPodpisi signs a fixed message with the loaded certificate's serial number.
 */
using miteRen.Common;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Presentation.Client.Shared.Components;
using Microsoft.AspNetCore.Components;
using MediatR;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Device.Common.Model.Certificate;
using System;
using miteRen.Common.Models;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Pages.Test;

public partial class CertificateTest : ComponentBase
{
    /// <summary>
    /// Reference na button za izbiro certifikata.
    /// </summary>
    [Parameter]
    public CertificateSelectButton RefCertificateSelectButton { get; set; } = new();

    /// <summary>
    /// Naziv izbranega certifikata.
    /// </summary>
    public string SelectedCertificateText { get; set; } = string.Empty;

    /// <summary>
    /// Loading runs only once, after the first render, and goes through RefCertificateSelectButton
    /// rather than running during initialization.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await LoadCertificate();
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Cascaded from a parent and possibly absent, so every command path first checks it, its
    /// Context and the current device.
    /// </summary>
    [CascadingParameter]
    public AppContextProvider AppContext { get; set; }

    [Inject]
    public IMediator Mediator { get; set; }

    [Inject]
    public ISignatureService SignatureSrv { get; set; }

    [Inject]
    public ClientLocalizer Loc { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Set before the first render so the label never shows empty while the stored certificate
        // is still loading.
        SelectedCertificateText = Loc.GetCertificateNotSelected();
    }

    /// <summary>
    /// Does nothing when the button has no loaded certificate; otherwise the service receives the
    /// serial number and a fixed test message.
    /// </summary>
    public async Task TestPodpisi()
    {
        X509Certificate2 cert = await RefCertificateSelectButton.GetLoadedWindowsCertificate();
        if (cert != null)
        {
            RSA rsa = cert.GetRSAPrivateKey();
            string message = "Hello, world!";
            SignatureSrv.SignZOIWithSHA256(cert.SerialNumber, message);
        }
    }
    public async Task CertificateSelected(PosCertificateItem certificate)
    {
        // Without a device context the method returns silently, and even the displayed text stays
        // unchanged.
        if (AppContext != null && AppContext.Context != null && AppContext.Context.CurrentPosDevice != null)
        {
            string? selectedID = string.Empty;
            // A null certificate clears the selection: the label goes back to not-selected and an
            // empty ID is still sent, overwriting the stored one.
            if (certificate == null)
            {
                SelectedCertificateText = Loc.GetCertificateNotSelected();
                selectedID = string.Empty;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // Awaited, so selectedID is already assigned when the request below reads it.
                await InvokeAsync(() =>
                {
                    selectedID = certificate.Id;
                    SelectedCertificateText = certificate.Name ?? string.Empty;
                    StateHasChanged();
                });
            }

            // The device's three IDs identify which configuration entry receives the certificate
            // ID.
            AddCertificateConfigCommand request = new()
            {
                CertificateID = selectedID,
                CompanyID = AppContext.Context.CurrentPosDevice.CompanyID,
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };

            miteRen.Common.Models.Result<bool> result = await Mediator.Send(request);

            // Failure surfaces as an exception carrying the result's error lines, after the label
            // has already been updated.
            if (!result.Succeeded)
                throw new Exception(result.ErrorLines);
        }
    }

    public async Task LoadCertificate()
    {
        if (AppContext != null && AppContext.Context != null && AppContext.Context.CurrentPosDevice != null)
        {
            // Uses the same three device IDs as CertificateSelected, so it reads back the value
            // that method stores.
            GetCertificateIdCommand request = new()
            {
                CompanyID = AppContext.Context.CurrentPosDevice.CompanyID,
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };

            miteRen.Common.Models.Result<string> result = await Mediator.Send(request);

            if (!result.Succeeded)
                throw new Exception(result.ErrorLines);

            // A null or empty stored ID leaves the button untouched and the label at its
            // not-selected text.
            if (!string.IsNullOrEmpty(result.Data))
            {
                await RefCertificateSelectButton.LoadCertificateById(result.Data);
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
