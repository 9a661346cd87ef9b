/*
 * Renders the right pane's Content. ForceRender queues a re-render through the component's
 * dispatcher so outside callers can refresh it.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Layout.LeftRightLayout;
public partial class RightPaneHost
{
    [Parameter] public RenderFragment? Content { get; set; }

    public Task ForceRender() => InvokeAsync(StateHasChanged);
}
