/*
 * Route page that shows the RegisteredDeviceList and, when the user picks a device, makes it the
 * current POS device through a MediatR command and then navigates to the root page.
 */
using MediatR;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Shared.Components.Startup.DeviceList;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Presentation.Client.Pages.Test;

[Route("/deviceSelection")]
public class RegisteredDeviceListPageTest : ComponentBase
{
    [Inject]
    private NavigationManager navigation { get; set; }
    [Inject]
    private IMediator Mediator { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "regDevListPageContainer");
        builder.OpenComponent<RegisteredDeviceList>(3);
        builder.AddComponentParameter(4, "OnDeviceSelected", EventCallback.Factory.Create<PosDeviceConfigurationItemDto>(this, DeviceSelected));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The Send is awaited before navigating, so the current device is set before "/" loads; the
    /// two false arguments ask for neither a forced full page load nor replacement of the history
    /// entry.
    /// </summary>
    protected async Task DeviceSelected(PosDeviceConfigurationItemDto device)
    {
        SetCurrentPosDeviceCommand command = new SetCurrentPosDeviceCommand()
        {
            PosDevice = device,
        };

        await Mediator.Send(command);

        navigation.NavigateTo("/", false, false);
    }

}
