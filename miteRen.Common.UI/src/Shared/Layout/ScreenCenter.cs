/*
 * Wraps its child content in one div whose class is screenCenter followed by the caller's Class,
 * which defaults to empty. It emits no styles of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Common.UI.Shared.Layout;

public class ScreenCenter : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string Class { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"screenCenter {Class}");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
