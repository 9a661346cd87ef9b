/*
 * Lays out a left content pane as a vertical Telerik stack that fills its container's height. The
 * pane holds a first row sized to its content, a fixed 16px spacer, and a second row sized by
 * Row2Height and Row2MaxHeight. A style block written after the stack carries the rules, and every
 * class is prefixed with an Id made once in OnInitialized, so separate instances do not style each
 * other. With FillAvailableHeight, or under a .mobile.landscape ancestor, the second row instead
 * flexes into the leftover space and hides what overflows.
 */
using miteRen.Common.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class RegisterLayoutLeftContent : ComponentBase
{
    [Parameter]
    public RenderFragment? Row1 { get; set; }

    [Parameter]
    public RenderFragment? Row2 { get; set; }

    [Parameter]
    public string? SideNavHeight { get; set; }

    /// <summary>
    /// Both row-two sizes go into the style rule as they are; the default takes 181px off the
    /// zoom-adjusted viewport height.
    /// </summary>
    [Parameter]
    public string Row2Height { get; set; } = "calc(calc(100vh / var(--zoom)) - 181px)";

    [Parameter]
    public string Row2MaxHeight { get; set; } = "calc(calc(100vh / var(--zoom)) - 181px)";
    
    [Parameter]
    public bool FillAvailableHeight { get; set; } = false;

    private string FinalRow2Height { get; set; } = "94%";
    public string Id { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikStackLayout>(0);
        builder.AddComponentParameter(1, "VerticalAlign", StackLayoutVerticalAlign.Top);
        builder.AddComponentParameter(2, "Orientation", StackLayoutOrientation.Vertical);
        // Example: Id "layB" with FillAvailableHeight false gives "layBregisterLayoutLeftHC ";
        // true appends register-layout-left-content-fill, which turns on the fill rules in the
        // style block.
        builder.AddComponentParameter(3, "Class", Id + "registerLayoutLeftHC " + (FillAvailableHeight ? "register-layout-left-content-fill" : ""));
        builder.AddComponentParameter(4, "Height", "100%");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(6, "div");
            content.AddAttribute(7, "class", Id + "rlhc-row1");
            content.AddContent(8, Row1);
            content.CloseElement();
            content.AddMarkupContent(9, "\r\n    ");
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", Id + "row-spacer-1-2");
            content.CloseElement();
            content.AddMarkupContent(12, "\r\n    ");
            content.OpenElement(13, "div");
            content.AddAttribute(14, "class", Id + "rlhc-row2");
            content.AddContent(15, Row2);
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(16, "\r\n\r\n\r\n");
        builder.OpenElement(17, "style");
        builder.AddMarkupContent(18, "\r\n    .");
        builder.AddContent(19, Id);
        builder.AddMarkupContent(20, "registerLayoutLeftHC {\r\n        background: #FCFCFC 0% 0% no-repeat padding-box;\r\n        height: 100%;\r\n        width: 100%;\r\n        padding: 1px;\r\n    }\r\n\r\n    .");
        builder.AddContent(21, Id);
        // Row one is a flex row aligned to the start and sized to fit its content, so its height
        // follows whatever Row1 renders.
        builder.AddMarkupContent(22, "rlhc-row1 {\r\n        max-height: fit-content;\r\n        min-height: fit-content;\r\n        display: flex;\r\n        padding-left: 15px;\r\n        align-items: start;\r\n    }\r\n\r\n    .");
        builder.AddContent(23, Id);
        builder.AddMarkupContent(24, "rlhc-row2 {\r\n        max-height: ");
        builder.AddContent(25, Row2MaxHeight);
        builder.AddMarkupContent(26, ";\r\n        height: ");
        builder.AddContent(27, Row2Height);
        builder.AddMarkupContent(28, ";    \r\n    }\r\n\r\n    .");
        builder.AddContent(29, Id);
        builder.AddMarkupContent(30, "row-spacer-1-2 {\r\n        min-height: 16px;\r\n        max-height: 16px;\r\n    }\r\n\r\n    .register-layout-left-content-fill > .");
        builder.AddContent(31, Id);
        builder.AddMarkupContent(32, "rlhc-row1,\r\n    .register-layout-left-content-fill > .");
        builder.AddContent(33, Id);
        builder.AddMarkupContent(34, "row-spacer-1-2 {\r\n        flex-shrink: 0;\r\n        min-width: 0;\r\n    }\r\n\r\n    .register-layout-left-content-fill > .");
        builder.AddContent(35, Id);
        // Where the fill or mobile landscape rules match, height auto and max-height none take
        // precedence over Row2Height and Row2MaxHeight, so those parameters have no effect there.
        builder.AddMarkupContent(36, "rlhc-row2 {\r\n        flex: 1 1 auto;\r\n        height: auto;\r\n        min-height: 0;\r\n        max-height: none;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .mobile.landscape .");
        builder.AddContent(37, Id);
        builder.AddMarkupContent(38, "rlhc-row1,\r\n    .mobile.landscape .");
        builder.AddContent(39, Id);
        builder.AddMarkupContent(40, "row-spacer-1-2 {\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .mobile.landscape .");
        builder.AddContent(41, Id);
        builder.AddMarkupContent(42, "rlhc-row1 {\r\n        min-width: 0;\r\n    }\r\n\r\n    .mobile.landscape .");
        builder.AddContent(43, Id);
        builder.AddMarkupContent(44, "rlhc-row2 {\r\n        flex: 1 1 auto;\r\n        height: auto;\r\n        min-height: 0;\r\n        max-height: none;\r\n        overflow: hidden;\r\n    }\r\n");
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Made once per instance, so the prefixed class names stay stable across re-renders.
        Id = "lay" + GuidHelper.GetUUID();

        if (SideNavHeight != null)
            FinalRow2Height = SideNavHeight;
    }
}
