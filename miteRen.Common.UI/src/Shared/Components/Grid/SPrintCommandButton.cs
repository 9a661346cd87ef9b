/*
 * Wraps Telerik's GridCommandButton for a print action, with a fixed command string, print CSS
 * classes and the FontIcon.Print icon. ShowInEdit, Title, OnClick and optional inner content pass
 * straight through, and the click is handled only by the OnClick the caller supplies.
 */
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Components.Grid;

public class SPrintCommandButton:ComponentBase
{
    [Parameter]
    public bool ShowInEdit { get; set; }
    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public EventCallback<GridCommandEventArgs> OnClick { get; set; }
    [Parameter]
    public RenderFragment? ChildContent{ get; set; }
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<GridCommandButton>(0);
        __builder.AddComponentParameter(1, "Command", "DeleteCommand");
        // Both classes are set together on the inner button, and the caller cannot replace them.
        __builder.AddComponentParameter(2, "Class", "k-grid-print k-i-print");
        __builder.AddComponentParameter(3, "ShowInEdit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.ShowInEdit));
        __builder.AddComponentParameter(4, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridCommandEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridCommandEventArgs>(this, this.OnClick)));
        __builder.AddComponentParameter(5, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Title));
        // The Icon parameter is typed as object, so FontIcon.Print is passed as is; here the icon
        // comes from this parameter rather than from the CSS classes alone.
        __builder.AddComponentParameter(6, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(FontIcon.Print));
        __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment) ((__builder2) =>
        {
            // Child content is rendered only when given, so without it the button shows just the
            // icon and classes.
            if (this.ChildContent != null)
                __builder2.AddContent(8, this.ChildContent);

        }));
        __builder.CloseComponent();
    }
}
