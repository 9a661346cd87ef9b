/*
 * Displays the client id, the current POS device's business premise and electronic device ids, and
 * the Id of each of three injected services in separate paragraphs. The client id is fetched
 * asynchronously during initialization, so the first render shows it empty until that call
 * completes and the component renders again.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Test;

public class ServiceScopeTest : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "p");
        __builder.AddContent(1, "device context: clientId: ");
        __builder.OpenElement(2, "strong");
        __builder.AddContent(3, ClientId);
        __builder.CloseElement();
        __builder.AddContent(4, " device: ");
        __builder.OpenElement(5, "strong");
        // With no current device both ids render empty, leaving only the "-" separator.
        __builder.AddContent(6, appContext?.CurrentPosDevice?.BusinessPremiseID);
        __builder.AddContent(7, "-");
        __builder.AddContent(8, appContext?.CurrentPosDevice?.ElectronicDeviceID);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\r\n");
        __builder.OpenElement(10, "p");
        __builder.AddContent(11, "singleton : ");
        __builder.OpenElement(12, "strong");
        __builder.AddContent(13, singleton.Id);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(14, "\r\n");
        __builder.OpenElement(15, "p");
        __builder.AddContent(16, "transient : ");
        __builder.OpenElement(17, "strong");
        __builder.AddContent(18, transient.Id);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(19, "\r\n");
        __builder.OpenElement(20, "p");
        __builder.AddContent(21, "scoped : ");
        __builder.OpenElement(22, "strong");
        __builder.AddContent(23, scopedService.Id);
        __builder.CloseElement();
        __builder.CloseElement();
    }
    [Inject]
    private IPosAppContext appContext { get; set; }
    [Inject]
    IScopedScopedId scopedService { get; set; }
    [Inject]
    ITransientScopedId transient { get; set; }
    [Inject]
    ISingletonScopedId singleton { get; set; }

    /// <summary>
    /// Starts empty so the render that happens before OnInitializedAsync finishes has a value to
    /// show.
    /// </summary>
    public string ClientId { get; set; } = string.Empty;

    /// <summary>
    /// GetClientId is awaited here, and its result appears in the render that follows once the task
    /// completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        ClientId = await appContext.GetClientId();
    }
}
