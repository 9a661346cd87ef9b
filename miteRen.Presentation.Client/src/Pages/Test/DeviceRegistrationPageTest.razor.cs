/*
 * Route page that hosts the DeviceRegistration component inside a styled container and, when
 * registration completes, shows an alert naming the registered business premise and device IDs.
 */
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Presentation.Client.Shared.Components.Startup.DeviceRegistration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;

namespace miteRen.Presentation.Client.Pages.Test;

[Route("/deviceRegistration")]
public class DeviceRegistrationPageTest : ComponentBase
{
    /// <summary>
    /// Null unless an ancestor cascades a DialogFactory, which DeviceRegistrationCompleted checks
    /// before alerting.
    /// </summary>
    [CascadingParameter]
    public DialogFactory Dialogs { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "deviceRegContainer");
        builder.OpenComponent<Shared.Components.Startup.DeviceRegistration.DeviceRegistration>(3);
        builder.AddComponentParameter(4, "OnRegistrationCompleted", EventCallback.Factory.Create<RegisterDeviceDto>(this, DeviceRegistrationCompleted));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Runs through the OnRegistrationCompleted callback; without a cascaded DialogFactory nothing
    /// else is done, so completion passes without any message.
    /// </summary>
    protected async Task DeviceRegistrationCompleted(RegisterDeviceDto device)
    {
        if (Dialogs != null)
        {
            await Dialogs.AlertAsync($"Naprava uspešno registrirana ({device.BusinessPremiseID}-{device.ElectronicDeviceID})!", "Info");
        }
    }

}
