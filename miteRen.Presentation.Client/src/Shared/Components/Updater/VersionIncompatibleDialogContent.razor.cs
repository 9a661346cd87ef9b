/*
 * Tells the user that the backend data version is not compatible, shows the running client's
 * version, and asks them to update. The client version is read once from IVersionService in
 * OnInitialized and rendered through ToString.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Version;
using miteRen.Common.Interfaces;

namespace miteRen.Presentation.Client.Shared.Components.Updater;

public class VersionIncompatibleDialogContent : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "p");
        __builder.OpenElement(1, "span");
        __builder.AddContent(2, Loc.GetImportBackendDataVersionNotCompatible());
        __builder.CloseElement();
        __builder.AddMarkupContent(3, "<br>\r\n    ");
        __builder.OpenElement(4, "span");
        __builder.AddContent(5, Loc.GetImportBackendDataCurrentMiteRenVersion());
        __builder.AddContent(6, ": ");
        // A null ClientVersion renders nothing after the ": " separator.
        __builder.AddContent(7, ClientVersion?.ToString());
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(8, "\r\n");
        __builder.OpenElement(9, "p");
        __builder.OpenElement(10, "span");
        __builder.AddContent(11, Loc.GetImportBackendDataAskUpdate());
        __builder.CloseElement();
        __builder.CloseElement();
    }
    [Inject]
    private ClientLocalizer Loc { get; set; }
    [Inject]
    private IVersionService VersionService { get; set; }
    [Parameter]
    public VersionDto ServerVersion { get; set; }
    private VersionDto ClientVersion { get; set; }
    /// <summary>
    /// The version is read only at initialization, so later parameter changes do not refresh it.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        ClientVersion = VersionService.GetCurrentVersion();
    }
}
