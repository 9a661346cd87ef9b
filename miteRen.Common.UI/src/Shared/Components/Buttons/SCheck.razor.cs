/*
 * Renders a check badge only while Selected is true: a square of Color holding a white check
 * image, with its dimensions scaled from Size, where 21 is the reference size.
 */
using System;
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SCheck : ComponentBase
{
    [Parameter]
    public bool Selected { get; set; }

    [Parameter]
    public bool Absolute { get; set; }

    [Parameter]
    public int Size { get; set; } = 21;

    [Parameter]
    public string Color { get; set; } = "#0072bc";

    /// <summary>
    /// Clamps Size to at least 1 pixel, so zero or negative sizes still produce a valid style.
    /// </summary>
    private int NormalizedSize => Math.Max(1, Size);

    /// <summary>
    /// Keeps the 12/21 ratio of the icon to the badge; for example, Size 21 gives 12px, Size 42
    /// gives 24px, and Size 10 gives round(5.71) = 6px.
    /// </summary>
    private int CheckIconSize => Math.Max(1, (int)Math.Round(NormalizedSize * 12d / 21d));

    /// <summary>
    /// Padding is 1px at Size 21 and 2px at Size 42; at Size 10, round(0.48) is 0, so the Math.Max
    /// raises it to 1.
    /// </summary>
    private int CheckIconPadding => Math.Max(1, (int)Math.Round(NormalizedSize / 21d));

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // An unselected check renders nothing, so the parent layout has no placeholder.
        if (!Selected)
        {
            return;
        }

        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "button-check");
        // Absolute mode pins the badge to the top-right corner of the nearest positioned ancestor.
        __builder.AddAttribute(2, "style", $"width: {NormalizedSize}px; height: {NormalizedSize}px; background-color: {Color}; position: {(Absolute ? "absolute" : "static")}; {(Absolute ? "top: 0; right: 0;" : string.Empty)}");
        __builder.OpenElement(3, "img");
        __builder.AddAttribute(4, "src", "_content/miteRen.Common.UI/images/check-white.svg");
        __builder.AddAttribute(5, "class", "check");
        __builder.AddAttribute(6, "style", $"width: {CheckIconSize}px; padding: {CheckIconPadding}px;");
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
