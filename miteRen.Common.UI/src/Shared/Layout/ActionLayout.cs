/*
 * Renders its child content inside a div laid out as a CSS grid, followed by a style element whose
 * rule targets a class generated for this instance. The column template is rebuilt from
 * ColumnCount and ButtonWidth on every render, so changed parameters take effect on the next
 * render.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Common.UI.Shared.Layout;

public class ActionLayout : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string ButtonWidth { get; set; } = "33%";

    [Parameter]
    public int ColumnCount { get; set; } = 3;

    [Parameter]
    public string GridColumnGap { get; set; } = "20px";

    [Parameter]
    public string GridRowGap { get; set; } = "20px";

    [Parameter]
    public string Class { get; set; } = string.Empty;

    /// <summary>
    /// Generated once per component instance with the N format, which has no hyphens or braces, and
    /// stays fixed across renders.
    /// </summary>
    private readonly string _instanceClass = $"ActionModule-{System.Guid.NewGuid():N}";

    /// <summary>
    /// Repeats ButtonWidth ColumnCount times and trims the trailing space: 3 and "33%" give "33%
    /// 33% 33%"; zero or a negative count gives an empty template.
    /// </summary>
    private string GridColumns
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ColumnCount; i++)
            {
                sb.Append($"{ButtonWidth} ");
            }

            return sb.ToString().Trim();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"ActionModule {_instanceClass} {Class}");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();

        // The rule targets a class unique to this instance, so several instances on one page
        // keep their own grid settings.
        builder.OpenElement(3, "style");
        builder.AddContent(4, $$"""

                .{{_instanceClass}} {
                    display: grid;
                    grid-template-columns: {{GridColumns}};
                    grid-row-gap: {{GridRowGap}};
                    grid-column-gap: {{GridColumnGap}};
                }

            """);
        builder.CloseElement();
    }
}
