/*
 * Wraps Telerik's GridCommandButton with a fixed command string and "unchecked" CSS classes.
 * ShowInEdit, Title, OnClick and optional inner content come from the caller and pass straight
 * through, so any click behaviour lives in the OnClick the grid column supplies.
 */
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Grid;

public class SUnCheckedCommandButton:ComponentBase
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
        // The classes are fixed; a caller that wants other styling has to wrap or replace this
        // component.
        __builder.AddComponentParameter(2, "Class", "k-grid-unchecked k-i-unchecked");
        __builder.AddComponentParameter(3, "ShowInEdit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.ShowInEdit));
        __builder.AddComponentParameter(4, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridCommandEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridCommandEventArgs>(this, this.OnClick)));
        __builder.AddComponentParameter(5, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Title));
        __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // Child content is added only when the caller gave some, leaving the styled button
            // otherwise empty.
            if (this.ChildContent != null)
                __builder2.AddContent(7, this.ChildContent);

        }));
        __builder.CloseComponent();
    }
}
