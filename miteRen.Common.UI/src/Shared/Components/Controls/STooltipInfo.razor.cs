/*
 * Shows an info icon whose tooltip text appears on hover using only CSS: the icon and a hidden
 * text span are rendered when Tooltip is non-empty, and a style block that positions and reveals
 * them is always emitted.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Icon;
using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class STooltipInfo : ComponentBase
{
    [Parameter] public string Tooltip { get; set; } = string.Empty;
    [Parameter] public string Class { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With an empty or null Tooltip nothing but the style block is rendered.
        if (!string.IsNullOrEmpty(Tooltip))
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "tooltip-button");
            builder.OpenComponent<TelerikIcon>(2);
            builder.AddComponentParameter(3, "Icon", FontIcon.InfoCircle);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n        ");
            builder.OpenElement(5, "span");
            // Class adds to tooltip-text, so callers can adjust the bubble while keeping the hover
            // rule.
            builder.AddAttribute(6, "class", "tooltip-text " + Class);
            builder.AddContent(7, Tooltip);
            builder.CloseElement();
            builder.CloseElement();
        }

        // The text is placed above the icon by bottom: 125% and centred by left: 50% with
        // translateX(-50%); hovering .tooltip-button makes it visible, fades opacity from 0 to 1
        // over 0.3 s, and lifts it with z-index 9999.
        builder.AddMarkupContent(8, "<style>\r\n    .tooltip-button {\r\n        position: relative;\r\n        top: -25px;\r\n        float: right;\r\n        right: 35px;\r\n        border-radius: 25px;\r\n    }\r\n\r\n    .tooltip-button:hover {\r\n        background-color: #eeeeee\r\n    }\r\n\r\n    .tooltip-text {\r\n        visibility: hidden;\r\n        background-color: black;\r\n        color: white;\r\n        text-align: center;\r\n        padding: 8px;\r\n        border-radius: 5px;\r\n        position: absolute;\r\n        bottom: 125%;\r\n        left: 50%;\r\n        transform: translateX(-50%);\r\n        opacity: 0;\r\n        transition: opacity 0.3s;\r\n        width: auto;\r\n    }\r\n\r\n    .tooltip-button:hover .tooltip-text {\r\n        visibility: visible;\r\n        opacity: 1;\r\n        position: absolute;\r\n        z-index: 9999;\r\n        white-space: nowrap;\r\n    }\r\n</style>");
    }
}
