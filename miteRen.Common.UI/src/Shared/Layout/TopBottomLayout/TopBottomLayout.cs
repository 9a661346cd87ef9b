using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Utils;

namespace miteRen.Common.UI.Shared.Layout.TopBottomLayout;

/// <summary>
/// Two-part vertical layout whose class names carry a per-instance id, so multiple instances do not
/// share styles.
/// </summary>
public class TopBottomLayout : ComponentBase
{
    [Parameter]
    public RenderFragment TopContent { get; set; }

    [Parameter]
    public RenderFragment BottomContent { get; set; }

    [Parameter]
    public bool UseCustomUnits { get; set; }

    /// <summary>
    /// If true, bottom is sticky. 
    /// If false, height is given, so the top will take it up, and the bottom will stick to it.
    /// </summary>
    [Parameter]
    public bool BottomSticky { get; set; }

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string TopClass { get; set; } = string.Empty;

    [Parameter]
    public string BottomClass { get; set; } = string.Empty;

    [Parameter]
    public int TopBottomPercent { get; set; } = 50;

    [Parameter]
    public string TopHeight { get; set; } = "50%";

    [Parameter]
    public string BottomHeight { get; set; } = "50%";

    [Parameter]
    public string VerticalSpace { get; set; } = string.Empty;

    public string Id { get; set; } = string.Empty;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The id is made once per instance and kept across renders, so the generated class names
        // stay stable.
        Id = "lay" + GuidHelper.GetUUID();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"{Id}tb_container {Class}");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", $"{Id}tb_top {TopClass}");
        builder.OpenComponent<TopContent>(4);
        builder.AddComponentParameter(5, "Content", this.TopContent);
        builder.CloseComponent();
        builder.CloseElement();

        // if there is vertical space add this to layout
        if (!string.IsNullOrEmpty(VerticalSpace))
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", $"{Id}vertical-spacer");
            builder.CloseElement();
        }

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", $"{Id}tb_bottom {BottomClass}");
        builder.OpenComponent<BottomContent>(10);
        builder.AddComponentParameter(11, "Content", this.BottomContent);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Sticky: top flexes and scrolls, bottom keeps its natural height. Otherwise top gets
        // TopBottomPercent and bottom the remainder (e.g. 50 gives 50% each) unless custom heights apply.
        var topStyle = BottomSticky ? "flex: 1 1 auto; overflow-y: auto;" : $"height: {(UseCustomUnits ? TopHeight : $"{TopBottomPercent}%")};";
        // With custom units off, bottom takes the remainder of TopBottomPercent, so 70 yields 70% and 30%,
        // filling the container.
        var bottomStyle = BottomSticky ? "flex-shrink: 0; width: 100%;" : $"height: {(UseCustomUnits ? BottomHeight : $"{100 - TopBottomPercent}%")}; width: 100%;";

        builder.OpenElement(12, "style");
        builder.AddContent(13, $$"""

                .{{Id}}tb_container {
                    display: flex; /* displays flex-items (children) inline */
                    flex-direction: column; /* stacks them horizontaly */
                    height: 100%;
                    width: 100%;
                }

                .{{Id}}tb_top {
            {{topStyle}}    }

                .{{Id}}tb_bottom {
            {{bottomStyle}}    }

                .{{Id}}vertical-spacer {
                    height: {{VerticalSpace}}
                }

            """);
        builder.CloseElement();
    }
}
