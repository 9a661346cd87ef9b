/*
 * Builds a vertical flex container with optional header, main and footer sections, then appends a
 * fixed style block. A section is emitted only when its fragment is non-null, and the caller's
 * class follows the fixed one; a null class leaves just a trailing space.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Common.UI.Shared.Layout;

public class HeaderContentFooterLayout : ComponentBase
{
    [Parameter]
    public RenderFragment HeaderContent { get; set; }

    [Parameter]
    public string? HeaderContentClass { get; set; }

    [Parameter]
    public RenderFragment MainContent { get; set; }

    [Parameter]
    public string? MainContentClass { get; set; }

    [Parameter]
    public RenderFragment FooterContent { get; set; }

    [Parameter]
    public string? FooterContentClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hcf_container");

        // Each section keeps its own fixed sequence numbers even when an earlier one is skipped,
        // so Blazor's diff can still match the remaining sections across renders.
        if (HeaderContent is not null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", $"hcf_header {HeaderContentClass}");
            builder.AddContent(4, HeaderContent);
            builder.CloseElement();
        }

        if (MainContent is not null)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", $"hcf_content {MainContentClass}");
            builder.AddContent(7, MainContent);
            builder.CloseElement();
        }

        if (FooterContent is not null)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", $"hcf_footer {FooterContentClass}");
            builder.AddContent(10, FooterContent);
            builder.CloseElement();
        }

        builder.CloseElement();

        // Emitted as raw markup after the container closes, so it is a sibling of the container
        // and not a child. Only hcf_container and hcf_content get rules here, so header and footer
        // keep their natural height while the content section flexes and scrolls.
        builder.AddMarkupContent(11, """
            <style>
                .hcf_container {
                    display: flex; /* displays flex-items (children) inline */
                    flex-direction: column; /* stacks them vertically */
                    height: 100%;
                }

                .hcf_content {
                    flex: 1 1 auto;
                    min-height: 1px;
                    height: 85%;
                    overflow-y: auto;
                    background-color: white;
                }
            </style>
            """);
    }
}
