/*
 * Settings page laid out as three tabs: tax office (certificate selection plus a server ping
 * button), printers and scanners, and company information, with the client version shown below and
 * page-local CSS appended. Tab titles and labels come from the injected ClientLocalizer. The
 * version is read once in OnInitializedAsync from IVersionService. The ping button calls
 * IFURSService, then reports the outcome and the service's message in a message box through
 * ISDialogService.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Version;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Shared.Components.Startup;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Pages.Test;

[Route("/settings")]
public class Settings : ComponentBase
{
    /// <summary>
    /// Raw style block added as markup at the end of the render; it defines the "tab" class passed
    /// to the tab strip and the "Label" class on the certificate caption span.
    /// </summary>
    private const string PageStyle = "<style>\r\n\r\n    .Certificate {\r\n        width: 400px;\r\n    }\r\n\r\n    .tab {\r\n        width: 100%;\r\n        height: 100%;\r\n    }\r\n\r\n    .Label {\r\n        display: block;\r\n        padding-top: 15px;\r\n        padding-bottom: 5px;\r\n    }\r\n</style>";

    [Inject]
    private ClientLocalizer Loc { get; set; }

    [Inject]
    private IVersionService VersionService { get; set; }

    [Inject]
    private IFURSService FURSService { get; set; }

    [Inject]
    private ISDialogService DialogService { get; set; }

    /// <summary>
    /// Starts as an empty VersionDto so the version span has a value to render until
    /// OnInitializedAsync assigns the service's result.
    /// </summary>
    private VersionDto Version = new VersionDto();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<STabStrip>(0);
        builder.AddComponentParameter(1, "Class", "tab");
        // Each tab is built inside nested RenderFragments; sequence numbers are fixed literals per
        // source position so Blazor's diff can match elements across renders.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<TabStripTab>(3);
            tabs.AddComponentParameter(4, "Title", Loc.GetSettingsTaxOffice());
            tabs.AddAttribute(5, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenElement(6, "span");
                tab.AddAttribute(7, "class", "Label");
                tab.AddContent(8, Loc.GetSettingsCertificate());
                tab.CloseElement();
                tab.OpenComponent<CertificateSelectionContainer>(10);
                tab.AddComponentParameter(11, "Width", "400px");
                tab.CloseComponent();
                tab.OpenComponent<SWhiteButton>(13);
                tab.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PingServer));
                tab.AddAttribute(15, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(16, Loc.GetSettingsFURSPingServer());
                }));
                tab.CloseComponent();
            }));
            tabs.CloseComponent();

            tabs.OpenComponent<TabStripTab>(18);
            tabs.AddComponentParameter(19, "Title", Loc.GetSettingsPrintersAndScanners());
            tabs.AddAttribute(20, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<PosHardwareComponent>(21);
                tab.CloseComponent();
            }));
            tabs.CloseComponent();

            tabs.OpenComponent<TabStripTab>(23);
            tabs.AddComponentParameter(24, "Title", Loc.GetSettingsCompanyInformationTitle());
            tabs.AddAttribute(25, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<CompanyInformation>(26);
                tab.CloseComponent();
            }));
            tabs.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(28, "span");
        builder.AddAttribute(29, "class", "Version");
        // The displayed text comes from VersionDto.ToString, so the shown format depends on that
        // type.
        builder.AddContent(30, Version.ToString());
        builder.CloseElement();

        builder.AddMarkupContent(32, PageStyle);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        Version = VersionService.GetCurrentVersion();
    }

    /// <summary>
    /// Ping's boolean result only selects the success or failure text; in both cases
    /// FURSService.Message is read after the ping and appended on a new line, so the dialog shows
    /// whatever message the service holds after that call.
    /// </summary>
    private async Task PingServer()
    {
        if (await FURSService.Ping())
        {
            await DialogService.ShowMessageBox(Loc.GetSettingsFURSPing(), Loc.GetSettingsFURSSuccess() + " \n" + FURSService.Message);
        }
        else
        {
            await DialogService.ShowMessageBox(Loc.GetSettingsFURSPing(), Loc.GetSettingsFURSFail() + " \n" + FURSService.Message);
        }
    }
}
