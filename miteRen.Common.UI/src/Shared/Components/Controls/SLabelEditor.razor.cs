/*
 * Renders a labelled text field: a paragraph wrapping a label span and an SEditor child, with this
 * wrapper's parameters passed straight through to the editor. ValueChanged is forwarded unchanged,
 * so edits in the editor reach the parent's callback directly, and this component shows a new
 * Value only when the parent re-renders it. Clicks anywhere inside the paragraph, including on the
 * editor, bubble to one handler that reports them through FieldClick together with this wrapper.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Utils;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    public class SLabelEditor : ComponentBase
    {
        [Parameter]
        public string Value { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<(MouseEventArgs Args, ComponentBase Component)> FieldClick { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public string Label { get; set; } = string.Empty;

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public string Id { get; set; } = GuidHelper.GetUUID();

        /// <summary>
        /// Set by the reference capture during rendering, so it stays null until the first render
        /// has finished; code that reaches into the editor must wait until OnAfterRender or later.
        /// </summary>
        public SEditor Editor { get; private set; }

        [Parameter]
        public string Width { get; set; } = string.Empty;

        [Parameter]
        public int DebounceDelay { get; set; } = 150;

        [Parameter]
        public bool TextSelector { get; set; } = false;

        [Inject]
        private IJSRuntime JS { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are literal constants so the renderer's diff can match each frame
            // between renders; keep them unique and unchanged when adding frames.
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
            builder.AddAttribute(2, "class", "label-input");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "input-label-container");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "input-label");
            builder.AddContent(7, Label);
            builder.AddMarkupContent(8, "\r\n            <div class=\"input-background\"></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n    ");

            builder.OpenComponent<SEditor>(10);
            builder.AddComponentParameter(11, "Value", Value);
            builder.AddComponentParameter(12, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(13, "Enabled", Enabled);
            builder.AddComponentParameter(14, "Width", Width);
            builder.AddComponentParameter(15, "DebounceDelay", DebounceDelay);
            builder.AddComponentParameter(16, "TextSelector", TextSelector);
            builder.AddComponentParameter(17, "ValueChanged", ValueChanged);
            builder.AddComponentReferenceCapture(18, component => Editor = (SEditor)component);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private Task OnFieldClick(MouseEventArgs args)
        {
            // Passes this wrapper rather than the inner editor as Component; when no FieldClick is
            // bound, the default callback completes without doing anything.
            return FieldClick.InvokeAsync((args, this));
        }
    }
}
