/*
 * Renders a span with the k-spacer class, sized by an optional Width.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// Fixed-width gap between toolbar items.
/// </summary>
public class ToolbarSpacer : ComponentBase
{
    [Parameter] public string? Width { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "k-spacer");
        // A null or empty Width gives a null style, and Blazor leaves the attribute out. A Width
        // of "12px" gives "flex:0 0 12px;width:12px;", so flex layout neither grows nor shrinks
        // the spacer.
        builder.AddAttribute(2, "style", string.IsNullOrEmpty(Width) ? null : $"flex:0 0 {Width};width:{Width};");
        builder.CloseElement();
    }
}
