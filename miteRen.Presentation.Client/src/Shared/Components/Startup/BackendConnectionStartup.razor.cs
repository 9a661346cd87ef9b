/*
 * Renders the startup panel: a heading, a subheading with a note shown before the first login, and
 * a primary button. Clicking the button only forwards to the parent's OnStartupButtonClicked
 * callback, so the parent decides what starting does. The render tree is built by hand, and the
 * button's label is passed in as a child fragment.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MediatR;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public partial class BackendConnectionStartup : ComponentBase
{
    [Parameter] public EventCallback OnStartupButtonClicked { get; set; }
    [Parameter] public EventCallback<RegisterDeviceDto> OnDeviceRegistered { get; set; }

    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants so the renderer can match elements between renders.
        // Gaps such as 2, 4 and 8 are allowed, but no two calls may share a number.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "backendStartupContainer");
        builder.OpenElement(3, "h3");
        builder.AddContent(5, Loc.GetBackendConnectionStartupConnect());
        builder.CloseElement();
        builder.AddMarkupContent(6, "\r\n    ");
        builder.OpenElement(7, "h6");
        builder.AddContent(9, Loc.GetBackendConnectionStartupBeforeFirstLogin());
        builder.CloseElement();
        builder.AddMarkupContent(10, "\r\n    ");
        builder.OpenComponent<SPrimaryButton>(11);
        builder.AddComponentParameter(12, "Class", "backendStartupButton");
        builder.AddComponentParameter(13, "ButtonType", "ButtonType.Button");
        // Wraps the parent's parameterless callback in a MouseEventArgs callback, which is the
        // type SPrimaryButton's OnClick takes. The mouse arguments are dropped.
        builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStartupButtonClicked));
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            // The label is read from the localizer on each render, so it follows the current
            // culture.
            contentBuilder.AddContent(16, Loc.GetBackendConnectionStartupStart());
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
