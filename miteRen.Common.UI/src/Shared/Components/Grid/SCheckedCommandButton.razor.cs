/*
 * Wraps a Telerik GridCommandButton so a grid column gets a ready-styled button. The command name
 * and CSS class are fixed here, while ShowInEdit, Title, OnClick and the child content are passed
 * through from the caller.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Grid;

public class SCheckedCommandButton : ComponentBase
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
        builder.AddComponentParameter(2, "Class", "k-grid-checked k-i-checked");
        builder.AddComponentParameter(3, "ShowInEdit", ShowInEdit);
        builder.AddComponentParameter(4, "OnClick", OnClick);
        builder.AddComponentParameter(5, "Title", Title);
        // ChildContent is always handed on as a fragment. When the caller supplies none, that
        // fragment adds nothing, so the inner button gets no content of its own.
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(childBuilder =>
        {
            if (ChildContent != null)
                childBuilder.AddContent(7, ChildContent);
        }));
        builder.CloseComponent();
    }
}
