/*
 * Renders a labelled multi-line text field: a paragraph with a label span followed by an STextArea
 * child that gets the value, row count, resize mode, width, placeholder and debounce delay from
 * this wrapper. ValueChanged is handed to the child unchanged, so edits go to the parent's
 * callback, and the shown Value changes only when the parent re-renders. Clicks anywhere in the
 * paragraph are reported through FieldClick, with this wrapper as the component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Utils;
using Telerik.Blazor;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    public class SLabelTextArea : ComponentBase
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
        /// Assigned by the reference capture while rendering, so it is null until the first render
        /// completes.
        /// </summary>
        public STextArea TextArea { get; private set; }

        [Parameter]
        public string Width { get; set; } = string.Empty;

        [Parameter]
        public string PlaceHolder { get; set; } = string.Empty;

        [Parameter]
        public int DebounceDelay { get; set; } = 150;

        /// <summary>
        /// Null is passed through unchanged rather than replaced by a number here.
        /// </summary>
        [Parameter]
        public int? Rows { get; set; }

        /// <summary>
        /// Auto unless the parent sets another mode; the value is sent to the child as a nullable
        /// TextAreaResizeMode.
        /// </summary>
        [Parameter]
        public TextAreaResizeMode ResizeMode { get; set; } = TextAreaResizeMode.Auto;

        [Inject]
        private IJSRuntime JS { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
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

            builder.OpenComponent<STextArea>(10);
            builder.AddComponentParameter(11, "Value", Value);
            builder.AddComponentParameter(12, "ValueChanged", ValueChanged);
            builder.AddComponentParameter(13, "Rows", Rows);
            builder.AddComponentParameter(14, "ResizeMode", (TextAreaResizeMode?)ResizeMode);
            builder.AddComponentParameter(15, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(16, "Enabled", Enabled);
            builder.AddComponentParameter(17, "Width", Width);
            // The child's parameter is named Placeholder while this wrapper's is PlaceHolder; this
            // string must follow the child's name, since parameters are matched by name.
            builder.AddComponentParameter(18, "Placeholder", PlaceHolder);
            builder.AddComponentParameter(19, "DebounceDelay", DebounceDelay);
            builder.AddComponentReferenceCapture(20, component => TextArea = (STextArea)component);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private Task OnFieldClick(MouseEventArgs args)
        {
            return FieldClick.InvokeAsync((args, this));
        }
    }
}
