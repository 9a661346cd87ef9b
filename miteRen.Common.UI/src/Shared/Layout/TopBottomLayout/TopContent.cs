/*
 * Outputs the Content fragment directly and renders nothing while it is null. Code holding a
 * reference can call ForceRender to queue a re-render on the renderer's dispatcher.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Common.UI.Shared.Layout.TopBottomLayout;

public class TopContent : ComponentBase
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
