/*
 * Shows a centred, localized downloading message above a large, infinitely spinning loader. It has
 * no parameters or state beyond the injected localizer, so it displays the same content until
 * whatever hosts it removes it.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Updater;

public class UpdateLoadingDialogContent : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::miteRen.Common.UI.Shared.Layout.ScreenCenter>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(2, "span");
            __builder2.AddContent(3, Loc.GetUpdateDownloading());
            __builder2.CloseElement();
            __builder2.AddMarkupContent(4, "\r\n    ");
            __builder2.OpenComponent<TelerikLoader>(5);
            __builder2.AddComponentParameter(6, "Class", "loader-indicator");
            // The size is passed as the string "lg", and the Type below selects the endlessly
            // repeating spinner animation.
            __builder2.AddComponentParameter(7, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck("lg"));
            __builder2.AddComponentParameter(8, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Telerik.Blazor.Components.LoaderType.InfiniteSpinner));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(9, "\r\n\r\n\r\n");
        // This style element is global, so the loader-indicator colour applies to any element that
        // uses that class.
        __builder.AddMarkupContent(10, "<style>\r\n    .loader-indicator {\r\n        color: #0072BC;\r\n    }\r\n</style>");
    }
    [Inject]
    private ClientLocalizer Loc { get; set; }
}
