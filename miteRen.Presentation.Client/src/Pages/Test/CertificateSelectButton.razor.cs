/*
 * Renders two Telerik buttons by hand: the first collects the certificates in the X509 "My" store
 * and lets the user pick one in a dialog, and the second clears the choice. The chosen certificate
 * is reported through OnCertificateSelected, and the first button's caption follows the current
 * choice. LoadCertificateById restores an earlier choice by serial number, keeps the matching
 * X509Certificate2 for GetLoadedWindowsCertificate and raises OnCertificateLoaded. Errors while
 * reading the store are swallowed, so an unreadable store simply produces no matches or an empty
 * list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

using Telerik.FontIcons;
using miteRen.Common.UI.Services.Dialog;
using System.Security.Cryptography.X509Certificates;
using miteRen.Device.Common.Model.Certificate;
using miteRen.Common.UI.Services.Dialog.Model;

namespace miteRen.Presentation.Client.Pages.Test;

public class CertificateSelectButton : ComponentBase
{

    /// <summary>
    /// Set from the localizer on init, from the certificate name on load or select, and to a fixed
    /// literal on unselect.
    /// </summary>
    public string CertificateCaption { get; set; } = string.Empty;
    [Parameter]
    public EventCallback<PosCertificateItem> OnCertificateSelected {get; set;}

    [Parameter]
    public  EventCallback<PosCertificateItem> OnCertificateLoaded { get; set; }

    [Inject]
    ISDialogService DialogService { get; set; }

    [Inject]
    public GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
    private X509Certificate2? certWindows { get; set; }
    protected override void OnInitialized()
    {
        CertificateCaption = Loc.GetCertificateSelect();
    }
    /// <summary>
    /// Returns only what LoadCertificateById found; stays null until it finds a match, since
    /// selecting through the dialog does not set it.
    /// </summary>
    public async Task<X509Certificate2?> GetLoadedWindowsCertificate()
    {
        await Task.CompletedTask;
        return certWindows;
    }

    /// <summary>
    /// The first certificate whose serial number equals Id is kept, names the caption and is
    /// reported, and the search then stops. With no match, or if the store fails, no state changes
    /// and no callback fires.
    /// </summary>
    public async Task LoadCertificateById(string Id)
    {
        try
        {
            X509Store store = new X509Store(StoreName.My);
            store.Open(OpenFlags.ReadOnly);

            _ = store.Certificates;
            foreach (X509Certificate2 cert in store.Certificates)
            {
                try
                {
                    var vCert = new PosCertificateItem()
                    {
                        Id = cert.SerialNumber,
                        Name = GetCertNameFromSubject(cert.Subject)
                    };
                    if (vCert.Id == Id)
                    {
                        certWindows = cert;
                        CertificateCaption = vCert.Name;
                        await OnCertificateLoaded.InvokeAsync(vCert);
                        return;
                    }

                }
                catch
                {
                }

            }
        }
        catch
        {

        }
    }
    /// <summary>
    /// Takes the text after the first "CN=" up to the next comma. For example, "CN=Shop POS,
    /// O=Example" gives "Shop POS", "CN=Shop" gives "Shop", and a subject without "CN=" is returned
    /// unchanged.
    /// </summary>
    private static string GetCertNameFromSubject(string name)
    {
        if (name.Contains("CN="))
        {
            string cN = name.Substring(name.IndexOf("CN="));
            if (cN.Contains(','))
            {
                return cN.Substring(3, cN.IndexOf(",") - 3);
            }
            else
            {
                return cN.Substring(3);
            }
        }
        else
        {
            return name;
        }
    }
    /// <summary>
    /// Reports null through OnCertificateSelected, so the parent sees the choice cleared.
    /// certWindows keeps any certificate loaded earlier.
    /// </summary>
    protected async Task UnSelectCertificate()
    {
        CertificateCaption = "Izberi certifikat";
        await ReturnCertificate(null);
        await Task.CompletedTask;
    }
    protected async Task SelectCertificate()
    {
        // Every certificate in the store becomes an Id and Name entry; any certificate that throws
        // is skipped.
        var certListCustom = new List<PosCertificateItem>();
        try
        {
            X509Store store = new X509Store(StoreName.My);
            store.Open(OpenFlags.ReadOnly);

            _ = store.Certificates;
            foreach (X509Certificate2 cert in store.Certificates)
            {
                try
                {
                    certListCustom.Add(new PosCertificateItem()
                    {
                        Id = cert.SerialNumber,
                        Name = GetCertNameFromSubject(cert.Subject)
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

        if (DialogService != null)
        {
            // The list is passed to the dialog as its GridData parameter, and the dialog gets
            // confirm and cancel buttons.
            var dialofResult = (await DialogService.Show<CertificateSelectionDialog>("",
                p => {
                    p.Add("GridData", certListCustom);
                },
                d => {
                    d.AddConfirmCancelButton();
                }
            ).Result);

            if (dialofResult != null)
            {
                // A choice is accepted only when the dialog was not cancelled, OK was pressed, and
                // Data is a non-empty sequence of PosCertificateItem. Only its first item is used.
                if (!dialofResult.Cancelled && dialofResult.BtnId?.ButtonId == SDialogButtonId.Ok && (dialofResult.Data as IEnumerable<PosCertificateItem> != null) && (dialofResult.Data as IEnumerable<PosCertificateItem>).Any())
                {
                    CertificateCaption = (dialofResult.Data as IEnumerable<PosCertificateItem>).First().Name ?? string.Empty;
                    await OnCertificateSelected.InvokeAsync((dialofResult.Data as IEnumerable<PosCertificateItem>).First());
                }
            }
        }

        await Task.CompletedTask;
    }
    protected Task ReturnCertificate(PosCertificateItem cert)
    {
        return OnCertificateSelected.InvokeAsync(cert);
    }

    /// <summary>
    /// The two buttons use fixed sequence numbers so that render diffing matches them between
    /// renders. The first button opens the selection dialog and the second, which shows only an
    /// icon, clears the choice.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectCertificate));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, CertificateCaption)));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");
        builder.OpenComponent<TelerikButton>(5);
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UnSelectCertificate));
        builder.AddComponentParameter(7, "Icon", (object)(FontIcon)123);
        builder.CloseComponent();
    }
}
