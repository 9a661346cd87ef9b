/*
 * Renders the Content fragment unchanged, or nothing when it is null. ForceRender lets code
 * holding a reference to the component queue a re-render through the renderer's dispatcher.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Common.UI.Shared.Layout.TopBottomLayout;

public class BottomContent : ComponentBase
{
    [Parameter]
    public RenderFragment Content { get; set; }

    public Task ForceRender()
    {
        return InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Content is not null)
        {
            builder.AddContent(0, Content);
        }
    }
}
