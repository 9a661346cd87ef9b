/*
 * Renders a fixed progress view: a large infinite Telerik spinner inside a loader container,
 * followed by a localized heading, all wrapped in a registration container div. The component
 * takes no parameters and keeps no state, so every render produces the same markup apart from the
 * localized text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public class RegistrationInProgress : ComponentBase
{
    [Inject]
    private ClientLocalizer Loc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "registrationContainer");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "loader-container");
        builder.OpenComponent<TelerikLoader>(4);
        builder.AddComponentParameter(5, "Class", "loader-indicator");
        // An infinite spinner has no end state; it keeps turning until this component is removed
        // from the page.
        builder.AddComponentParameter(6, "Type", LoaderType.InfiniteSpinner);
        builder.AddComponentParameter(7, "Size", "lg");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(8, "h3");
        builder.AddContent(9, Loc.GetDeviceRegistrationInProgress());
        builder.CloseElement();

        builder.CloseElement();
    }
}
