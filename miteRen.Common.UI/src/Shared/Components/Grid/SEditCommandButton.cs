/*
 * Wraps Telerik's GridCommandButton with the fixed command string "EditCommand" and edit CSS
 * classes, so a grid column only supplies ShowInEdit, Title, OnClick and optional inner content.
 * OnClick is handed to the inner button, which calls it with GridCommandEventArgs; nothing is
 * handled in this class.
 */
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common;

namespace miteRen.Common.UI.Shared.Components.Grid;

public class SEditCommandButton:ComponentBase
{
    [Parameter]
    public bool ShowInEdit { get; set; }
    /// <summary>
    /// Has no initializer, so Title stays null when the caller omits it and is passed on as null.
    /// </summary>
    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public EventCallback<GridCommandEventArgs> OnClick { get; set; }
    [Parameter]
    public RenderFragment? ChildContent{ get; set; }
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridCommandButton>(0);
        __builder.AddComponentParameter(1, "Command", "EditCommand");
        __builder.AddComponentParameter(2, "Class", "k-grid-edit k-i-edit");
        __builder.AddComponentParameter(3, "ShowInEdit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.ShowInEdit));
        __builder.AddComponentParameter(4, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridCommandEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridCommandEventArgs>(this, this.OnClick)));
        __builder.AddComponentParameter(5, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Title));
        __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // Child content is added only when the caller gave some; otherwise the button carries
            // just its classes.
            if (this.ChildContent != null)
                __builder2.AddContent(7, this.ChildContent);

        }));
        __builder.CloseComponent();
    }
}
