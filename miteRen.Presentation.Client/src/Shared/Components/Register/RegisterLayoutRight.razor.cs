/*
 * Lays out the right pane of the register as a vertical Telerik stack of five rows, optionally
 * topped by a thin coloured banner, and writes the matching style block after it. Rows one, two,
 * three and five keep fixed heights and never shrink. Row four takes all the remaining height and
 * scrolls its own overflow, so row five stays in view. Class names carry an Id made once in
 * OnInitialized so each instance's rules reach only its own rows, and Class through Class5 let
 * callers add classes to the stack and to each row.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Utils;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class RegisterLayoutRight : ComponentBase
{
    [Parameter]
    public RenderFragment? Row1 { get; set; }

    [Parameter]
    public RenderFragment? Row2 { get; set; }

    [Parameter]
    public RenderFragment? Row3 { get; set; }

    [Parameter]
    public RenderFragment? Row4 { get; set; }

    [Parameter]
    public RenderFragment? Row5 { get; set; }

    [Parameter]
    public string? SideNavHeight { get; set; }

    /// <summary>
    /// Written as it is into row three's height rule, so any CSS length works.
    /// </summary>
    [Parameter]
    public string HeightRow3 { get; set; } = "95px";

    /// <summary>
    /// Null or empty leaves the banner out of the markup; any other value becomes its CSS
    /// background colour.
    /// </summary>
    [Parameter]
    public string? BannerColor { get; set; }

    private string FinalRow4Height { get; set; } = "calc(100vh / var(--zoom))";
    public string Id { get; set; } = string.Empty;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string Class1 { get; set; } = string.Empty;

    [Parameter]
    public string Class2 { get; set; } = string.Empty;

    [Parameter]
    public string Class3 { get; set; } = string.Empty;

    [Parameter]
    public string Class4 { get; set; } = string.Empty;

    [Parameter]
    public string Class5 { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikStackLayout>(0);
        builder.AddComponentParameter(1, "VerticalAlign", StackLayoutVerticalAlign.Top);
        builder.AddComponentParameter(2, "Orientation", StackLayoutOrientation.Vertical);
        // Example: Id "layC" with Class "compact" gives "layCregisterLayoutRight compact"; an
        // empty Class leaves a trailing space.
        builder.AddComponentParameter(3, "Class", Id + "registerLayoutRight " + Class);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            // Sequence number 5 appears only when a banner is shown; diffing still works because
            // the number stays the same whether or not the branch runs.
            if (!string.IsNullOrEmpty(BannerColor))
                content.AddMarkupContent(5, "<div class=\"document-banner\"></div>");

            content.OpenElement(6, "div");
            content.AddAttribute(7, "class", Id + "rlr-row1 " + Class1);
            content.AddContent(8, Row1);
            content.CloseElement();
            content.AddMarkupContent(9, "\r\n    ");
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", Id + "rlr-row2 " + Class2);
            content.AddContent(12, Row2);
            content.CloseElement();
            content.AddMarkupContent(13, "\r\n    ");
            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", Id + "rlr-row3 " + Class3);
            content.AddContent(16, Row3);
            content.CloseElement();
            content.AddMarkupContent(17, "\r\n    ");
            content.OpenElement(18, "div");
            content.AddAttribute(19, "class", Id + "rlr-row4 " + Class4);
            content.AddContent(20, Row4);
            content.CloseElement();
            content.AddMarkupContent(21, "    \r\n    ");
            content.OpenElement(22, "div");
            content.AddAttribute(23, "class", Id + "rlr-row5 " + Class5);
            content.AddContent(24, Row5);
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\r\n\r\n\r\n");
        builder.OpenElement(26, "style");
        builder.AddMarkupContent(27, "\r\n    .");
        builder.AddContent(28, Id);
        builder.AddMarkupContent(29, "registerLayoutRight {\r\n        display: flex;\r\n        flex-direction: column;\r\n        background: #FFFFFF 0% 0% no-repeat padding-box;\r\n        box-shadow: 0px 3px 6px #00000029;\r\n        height: calc(100vh / var(--zoom));\r\n        width: 100%;\r\n        padding: 1px;\r\n    }\r\n\r\n    /* Optional banner stays fixed */\r\n    .document-banner {\r\n        width: 100%;\r\n        height: 6px;\r\n        background-color: ");
        // The banner rule is written on every render even with no banner, and falls back to
        // transparent. Unlike the row rules, its selector is the shared document-banner class
        // without the Id prefix.
        builder.AddContent(30, BannerColor ?? "transparent");
        builder.AddMarkupContent(31, ";\r\n        margin-top: -1px;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    /* Fixed rows */\r\n    .");
        builder.AddContent(32, Id);
        builder.AddMarkupContent(33, "rlr-row1 {\r\n        height: 33px;\r\n        min-width: 550px;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .");
        builder.AddContent(34, Id);
        builder.AddMarkupContent(35, "rlr-row2 {\r\n        height: 55px;\r\n        padding-left: 15px;\r\n        padding-right: 15px;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .");
        builder.AddContent(36, Id);
        builder.AddMarkupContent(37, "rlr-row3 {\r\n        height: ");
        builder.AddContent(38, HeightRow3);
        builder.AddMarkupContent(39, ";\r\n        display: flex;\r\n        align-items: center;\r\n        padding-left: 15px;\r\n        padding-right: 25px;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .");
        builder.AddContent(40, Id);
        builder.AddMarkupContent(41, "rlr-row5 {\r\n        height: 160px;\r\n        padding-top: 30px;\r\n        padding-left: 15px;\r\n        padding-right: 25px;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    /* The important one — fills remaining space */\r\n    .");
        builder.AddContent(42, Id);
        // Row four is the only flexible row. Flex 1 1 auto with min-height 0 lets it shrink below
        // its content, so overflow: auto scrolls inside it instead of pushing row five down.
        builder.AddMarkupContent(43, "rlr-row4 {\r\n        flex: 1 1 auto;\r\n        min-height: 0; /* critical for proper flex behavior */\r\n\r\n        padding-left: 15px;\r\n        padding-right: 25px;\r\n        /* optional but usually desired */\r\n        overflow: auto;\r\n    }\r\n\r\n    .mobile.landscape .");
        builder.AddContent(44, Id);
        // Under a .mobile.landscape ancestor, row two may grow past 55px to fit its content
        // instead of keeping a fixed height.
        builder.AddMarkupContent(45, "rlr-row2 {\r\n        height: auto;\r\n        min-height: 55px;\r\n    }\r\n\r\n");
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Made once per instance, so the class names stay the same across re-renders.
        Id = "lay" + GuidHelper.GetUUID();

        if (SideNavHeight != null)
            FinalRow4Height = SideNavHeight;
    }
}
