/*
 * Renders a large Telerik infinite-spinner loader with the SLoader class inside a ScreenCenter
 * layout, and takes no parameters.
 */
using miteRen.Common.UI.Shared.Layout;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Dialog
{
    public class SLoaderDialog : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<ScreenCenter>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<TelerikLoader>(2);
                // The spinner's type, size and class are fixed, so changing its look means editing
                // these values.
                __builder2.AddComponentParameter(3, "Type", LoaderType.InfiniteSpinner);
                __builder2.AddComponentParameter(4, "Size", "lg");
                __builder2.AddComponentParameter(5, "Class", "SLoader");
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
