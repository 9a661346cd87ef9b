/*
 * Wraps a Telerik GridCommandButton with a fixed command name, copy icon and CSS class.
 * ShowInEdit, Title, OnClick and the child content are passed through from the caller.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Components.Grid;

public class SCopyCommandButton : ComponentBase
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
        // This is the one parameter the sibling wrappers do not set. It gives the button its icon
        // even when no ChildContent is supplied.
        builder.AddComponentParameter(2, "Icon", FontIcon.Copy);
        builder.AddComponentParameter(3, "Class", "k-grid-copy k-i-copy");
        builder.AddComponentParameter(4, "ShowInEdit", ShowInEdit);
        builder.AddComponentParameter(5, "OnClick", OnClick);
        builder.AddComponentParameter(6, "Title", Title);
        // The fragment is always passed, but it adds nothing when ChildContent is null.
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(childBuilder =>
        {
            if (ChildContent != null)
                childBuilder.AddContent(8, ChildContent);
        }));
        builder.CloseComponent();
    }
}
