/*
 * Renders a labelled numeric text box for any type T: a paragraph containing a label span and an
 * SNumericTextBox<T> that receives the value, limits, decimals, format and flags from this
 * wrapper. Value and ValueChanged are forwarded as they are, so the parent owns the value. Both
 * mouse clicks and key presses inside the paragraph bubble up to it and are reported through
 * FieldClick. Focus reaches the child through the captured TextBox reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Utils;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    public partial class SLabelNumericTextBox<T> : ComponentBase
    {
        [Parameter]
        public T Value { get; set; }

        [Parameter]
        public EventCallback<T> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<(MouseEventArgs Args, ComponentBase Component)> FieldClick { get; set; }

        [Parameter]
        public string Label { get; set; } = string.Empty;

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public string Id { get; set; } = GuidHelper.GetUUID();

        public SNumericTextBox<T> TextBox { get; private set; }

        [Parameter]
        public string Format { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public string LabelClass { get; set; } = string.Empty;

        [Parameter]
        public int Decimals { get; set; }

        /// <summary>
        /// Left unset, Min and Max are default(T), for example 0 and 0 when T is int, and they are
        /// forwarded unchanged to the child.
        /// </summary>
        [Parameter]
        public T Min { get; set; }

        [Parameter]
        public T Max { get; set; }

        [Parameter]
        public bool Arrows { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
            // Class follows a space, so it adds to label-input rather than replacing it.
            builder.AddAttribute(2, "class", "label-input " + Class);
            // Key presses in the inner input bubble up to this paragraph, so every keystroke
            // raises FieldClick; handlers must allow Args to be null.
            builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "input-label-container");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "input-label " + LabelClass);
            builder.AddContent(8, Label);
            builder.AddMarkupContent(9, "\r\n            <div class=\"input-background\"></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n    ");

            builder.OpenComponent<SNumericTextBox<T>>(11);
            builder.AddComponentParameter(12, "Value", Value);
            builder.AddComponentParameter(13, "ValueChanged", ValueChanged);
            builder.AddComponentParameter(14, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(15, "Enabled", Enabled);
            builder.AddComponentParameter(16, "Id", Id);
            builder.AddComponentParameter(17, "Decimals", Decimals);
            builder.AddComponentParameter(18, "Min", Min);
            builder.AddComponentParameter(19, "Max", Max);
            builder.AddComponentParameter(20, "Arrows", Arrows);
            builder.AddComponentParameter(21, "Format", Format);
            // Always sent as "off"; no parameter of this wrapper changes it.
            builder.AddComponentParameter(22, "AutoComplete", "off");
            builder.AddComponentReferenceCapture(23, component => TextBox = (SNumericTextBox<T>)component);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private Task OnFieldClick(MouseEventArgs args)
        {
            return FieldClick.InvokeAsync((args, this));
        }

        /// <summary>
        /// A key press in the field is reported as a field click with null mouse arguments.
        /// </summary>
        private Task OnKeyDown(KeyboardEventArgs args)
        {
            return FieldClick.InvokeAsync((null, this));
        }

        public Task Focus()
        {
            // TextBox is filled by the reference capture during rendering, so calling Focus before
            // the first render ends dereferences null.
            return TextBox.FocusAsync();
        }
    }
}
