/*
 * Lays out the left pane of the register as a vertical Telerik stack of three content rows, with a
 * fixed spacer between the second and third, and writes its own style block after it. Every class
 * name in the markup and the style block is prefixed with Id, made once in OnInitialized, so one
 * instance's rules only reach its own rows. Rows one and two and the spacer have fixed heights.
 * Row three either takes a height derived from SideNavHeight or, with FillAvailableHeight,
 * stretches into the space left over.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Utils;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class RegisterLayoutLeft : ComponentBase
{
    [Parameter]
    public RenderFragment? Row1 { get; set; }

    [Parameter]
    public RenderFragment? Row2 { get; set; }

    [Parameter]
    public RenderFragment? Row3 { get; set; }

    [Parameter]
    public string? SideNavHeight { get; set; }

    /// <summary>
    /// Inserted unchanged into the outer layout's height rule, so it must be a valid CSS length
    /// expression.
    /// </summary>
    [Parameter]
    public string LayoutHeight { get; set; } = "calc(80vh / var(--zoom))";

    [Parameter]
    public string? OverrideClass { get; set; }

    [Parameter]
    public bool FillAvailableHeight { get; set; } = false;

    /// <summary>
    /// Example: OverrideClass null, Id "layA" and FillAvailableHeight true give "
    /// layAregisterLayoutLeft register-layout-left-fill"; a null OverrideClass only leaves a
    /// leading space.
    /// </summary>
    private string LayoutClass => $"{OverrideClass} {Id}registerLayoutLeft {(FillAvailableHeight ? "register-layout-left-fill" : "")}";

    /// <summary>
    /// Base for row three's height; OnInitialized replaces it with SideNavHeight when one is given.
    /// </summary>
    private string FinalRow3Height { get; set; } = "calc(100vh / var(--zoom))";
    public string Id { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikStackLayout>(0);
        builder.AddComponentParameter(1, "VerticalAlign", StackLayoutVerticalAlign.Top);
        builder.AddComponentParameter(2, "Orientation", StackLayoutOrientation.Vertical);
        builder.AddComponentParameter(3, "Class", LayoutClass);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(5, "div");
            content.AddAttribute(6, "class", Id + "rll-row1");
            content.AddContent(7, Row1);
            content.CloseElement();
            content.AddMarkupContent(8, "\r\n    ");
            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", Id + "rll-row2");
            content.AddContent(11, Row2);
            content.CloseElement();
            content.AddMarkupContent(12, "\r\n    ");
            content.OpenElement(13, "div");
            content.AddAttribute(14, "class", Id + "row-spacer-2-3");
            content.CloseElement();
            content.AddMarkupContent(15, "\r\n    ");
            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", Id + "rll-row3");
            content.AddContent(18, Row3);
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(19, "\r\n\r\n\r\n");
        // The style element sits beside the stack layout and is rebuilt with the current Id and
        // parameter values on every render.
        builder.OpenElement(20, "style");
        builder.AddMarkupContent(21, "\r\n    .");
        builder.AddContent(22, Id);
        builder.AddMarkupContent(23, "registerLayoutLeft {\r\n        background: #FCFCFC 0% 0% no-repeat padding-box;\r\n        height: ");
        builder.AddContent(24, LayoutHeight);
        builder.AddMarkupContent(25, ";\r\n        width: 100%;\r\n        padding: 1px;\r\n    }\r\n\r\n    .");
        builder.AddContent(26, Id);
        builder.AddMarkupContent(27, "rll-row1 {\r\n        max-height: 40px;\r\n        min-height: 40px;\r\n        min-width: 550px;\r\n    }\r\n\r\n    .");
        builder.AddContent(28, Id);
        builder.AddMarkupContent(29, "rll-row2 {\r\n        max-height: 60px;\r\n        min-height: 60px;\r\n        padding-left: 15px;\r\n        padding-right: 15px;\r\n    }\r\n\r\n    .");
        builder.AddContent(30, Id);
        // Example: with the default base, the rule becomes max-height: calc(calc(100vh /
        // var(--zoom)) - 127px), and min-height gets the same value, pinning row three to that
        // height.
        builder.AddMarkupContent(31, "rll-row3 {\r\n        max-height: calc(");
        builder.AddContent(32, FinalRow3Height);
        builder.AddMarkupContent(33, " - 127px);\r\n        min-height: calc(");
        builder.AddContent(34, FinalRow3Height);
        builder.AddMarkupContent(35, " - 127px);\r\n    }\r\n\r\n    .");
        builder.AddContent(36, Id);
        // The -fill rules below match only when FillAvailableHeight has added
        // register-layout-left-fill to the stack. They keep the upper rows from shrinking and let
        // row three grow with no maximum.
        builder.AddMarkupContent(37, "row-spacer-2-3 {\r\n        min-height: 24px;\r\n        max-height: 24px;\r\n    }\r\n\r\n    .register-layout-left-fill > .");
        builder.AddContent(38, Id);
        builder.AddMarkupContent(39, "rll-row1,\r\n    .register-layout-left-fill > .");
        builder.AddContent(40, Id);
        builder.AddMarkupContent(41, "rll-row2,\r\n    .register-layout-left-fill > .");
        builder.AddContent(42, Id);
        builder.AddMarkupContent(43, "row-spacer-2-3 {\r\n        flex-shrink: 0;\r\n        min-width: 0;\r\n    }\r\n\r\n    .register-layout-left-fill > .");
        builder.AddContent(44, Id);
        // Under a .mobile.landscape ancestor, row three gets the same flexible sizing whether or
        // not FillAvailableHeight is set, and row one drops its 550px minimum width.
        builder.AddMarkupContent(45, "rll-row3 {\r\n        flex: 1 1 auto;\r\n        min-height: 0;\r\n        max-height: none;\r\n        min-width: 0;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .mobile.landscape .");
        builder.AddContent(46, Id);
        builder.AddMarkupContent(47, "rll-row1 {\r\n        min-height: 48px;\r\n        max-height: none;\r\n        min-width: 0;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .mobile.landscape .");
        builder.AddContent(48, Id);
        builder.AddMarkupContent(49, "rll-row2 {\r\n        min-height: 60px;\r\n        max-height: none;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .mobile.landscape .");
        builder.AddContent(50, Id);
        builder.AddMarkupContent(51, "rll-row3 {\r\n        flex: 1 1 auto;\r\n        min-height: 0;\r\n        max-height: none;\r\n        min-width: 0;\r\n        overflow: hidden;\r\n    }\r\n");
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Made once per instance, so the class names stay the same across re-renders; the "lay"
        // prefix makes the class start with letters whatever the UUID begins with.
        Id = "lay" + GuidHelper.GetUUID();

        // Read only at initialization, so a later change to SideNavHeight does not alter row
        // three's height.
        if (SideNavHeight != null)
            FinalRow3Height = SideNavHeight;
    }
}
