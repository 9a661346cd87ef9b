/*
 * Wraps a Telerik GridCommandButton for deleting rows in a grid. The command name and delete CSS
 * class are fixed here, and ShowInEdit, Title, OnClick and the child content are passed through
 * from the caller.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Grid;

public class SDeleteCommandButton : ComponentBase
{
    [Parameter]
    public bool ShowInEdit { get; set; }

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public EventCallback<GridCommandEventArgs> OnClick { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridCommandButton>(0);
        builder.AddComponentParameter(1, "Command", "DeleteCommand");
        builder.AddComponentParameter(2, "Class", "k-grid-delete k-i-delete");
        builder.AddComponentParameter(3, "ShowInEdit", ShowInEdit);
        builder.AddComponentParameter(4, "OnClick", OnClick);
        builder.AddComponentParameter(5, "Title", Title);
        // The fragment is always passed, but it renders nothing when the caller gives no
        // ChildContent.
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(childBuilder =>
        {
            if (ChildContent != null)
                childBuilder.AddContent(7, ChildContent);
        }));
        builder.CloseComponent();
    }
}
