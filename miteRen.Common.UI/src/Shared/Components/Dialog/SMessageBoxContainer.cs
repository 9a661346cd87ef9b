/*
 * Renders a dialog message from one of three sources, with MessageContent taking precedence over
 * the plain and markup strings.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Layout;

namespace miteRen.Common.UI.Shared.Components.Dialog
{
    public class SMessageBoxContainer : ComponentBase
    {
        [Parameter]
        public string? Message { get; set; }

        [Parameter]
        public MarkupString? MarkupMessage { get; set; }

        [Parameter]
        public RenderFragment? MessageContent { get; set; } = default!;

        [Parameter]
        public string? MessagePadding { get; set; } = "padding-top:8px";

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // When MessageContent is set, it is rendered alone, and the padding and both strings
            // are ignored.
            if (MessageContent != null)
            {
                 __builder.AddContent(0, MessageContent);

                 return;
            }

            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "style", MessagePadding);

            // If both MarkupMessage and Message are set, both appear in one padded div, with the
            // markup first.
            if (MarkupMessage.HasValue)
            {
                __builder.AddContent(3, MarkupMessage.Value);
            }

            if (!string.IsNullOrEmpty(Message))
            {
                __builder.AddContent(4, Message);
            }

            __builder.CloseElement();
        }
    }
}
