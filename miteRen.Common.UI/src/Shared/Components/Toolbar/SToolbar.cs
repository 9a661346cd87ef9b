/*
 * Renders a TelerikToolBar whose Class joins s-toolbar, BaseClass, the caller's Class and the
 * optional rounding classes. ChildContent is passed through unchanged, and overflow is set to Menu
 * mode.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// Telerik toolbar with the shared toolbar classes: a base colour class and optional rounded
/// top/bottom borders.
/// </summary>
public class SToolbar : ComponentBase
{
    [Parameter] public string BaseClass { get; set; } = "s-toolbar-gray";
    [Parameter] public string? Class { get; set; }
    [Parameter] public bool TopBorderRounded { get; set; }
    [Parameter] public bool BottomBorderRounded { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are constants so Blazor's diffing can match the same frames across
        // renders.
        builder.OpenComponent<TelerikToolBar>(0);
        // With the default BaseClass, a null Class and TopBorderRounded set, the result is
        // "s-toolbar s-toolbar-gray  s-toolbar-top-rounded"; the extra space does no harm in a
        // class list.
        builder.AddComponentParameter(1, "Class", $"s-toolbar {BaseClass} {Class}"
            + (TopBorderRounded ? " s-toolbar-top-rounded" : "") + (BottomBorderRounded ? " s-toolbar-bottom-rounded" : ""));
        builder.AddComponentParameter(2, "OverflowMode", ToolBarOverflowMode.Menu);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}
