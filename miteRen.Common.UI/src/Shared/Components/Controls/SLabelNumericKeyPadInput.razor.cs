/*
 * Renders a labelled numeric keypad input: a paragraph holding a label span and an
 * SNumericKeyPadInput child, to which nearly every parameter is forwarded under the same name.
 * Value, ValueChanged, OnEnterKeyDown and OnValueHasChanged pass straight through, so the child
 * talks to the parent's callbacks and this wrapper keeps no value of its own. The child is
 * captured into NumericKeyPadInput during rendering, which Focus relies on. Clicks inside the
 * paragraph are raised as FieldClick with this wrapper as the sender.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.Utils;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    public class SLabelNumericKeyPadInput : ComponentBase
    {
        /// <summary>
        /// The value of the input
        /// </summary>
        [Parameter]
        public decimal? Value { get; set; }

        /// <summary>
        /// The value of the input has changed
        /// </summary>
        [Parameter]
        public EventCallback<decimal?> ValueChanged { get; set; }

        /// <summary>
        /// A call back for the when the field is clicked
        /// </summary>
        [Parameter]
        public EventCallback<(MouseEventArgs Args, ComponentBase Component)> FieldClick { get; set; }

        /// <summary>
        /// The label for the input
        /// </summary>
        [Parameter]
        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// The unique id for the numeric input
        /// </summary>
        [Parameter]
        public string Id { get; set; } = GuidHelper.GetUUID();

        /// <summary>
        /// Callback for then keypad is enter
        /// </summary>
        [Parameter]
        public EventCallback<object> OnEnterKeyDown { get; set; }

        /// <summary>
        /// Null until the reference capture runs in the first render; Focus dereferences it without
        /// a check, so call Focus only after the component has rendered.
        /// </summary>
        public SNumericKeyPadInput NumericKeyPadInput { get; private set; }

        /// <summary>
        /// The input is enabled to get input otherwise the display is readonly
        /// </summary>
        [Parameter]
        public bool InputEnabled { get; set; } = true;

        /// <summary>
        /// The numeric input will be visible
        /// </summary>
        [Parameter]
        public bool KeyPadIsVisible { get; set; } = true;

        [Parameter]
        public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }

        [Parameter]
        public EventCallback<decimal?> OnValueHasChanged { get; set; }

        [Parameter]
        public string Format { get; set; }

        /// <summary>
        /// Determines the numbers of decamels to show
        /// </summary>
        [Parameter]
        public int NumberOfDecimals { get; set; } = 2;

        /// <summary>
        /// Delay for the on value changed event callback
        /// </summary>
        [Parameter]
        public int DebouceDelay { get; set; } = 150;

        /// <summary>
        /// The defaults span the whole decimal range, so an unset Min or Max sets no limit of its
        /// own here; both are forwarded alongside MinValue and MaxValue, which default to null.
        /// </summary>
        [Parameter]
        public decimal? Min { get; set; } = decimal.MinValue;

        [Parameter]
        public decimal? Max { get; set; } = decimal.MaxValue;

        [Parameter]
        public decimal? MinValue { get; set; }

        [Parameter]
        public decimal? MaxValue { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public string LabelClass { get; set; } = string.Empty;

        [Parameter]
        public bool ReadOnly { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
            // Class is appended after a space, so an empty Class yields "label-input " and any
            // extra classes add to the base class rather than replacing it.
            builder.AddAttribute(2, "class", "label-input " + Class);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "input-label-container");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "input-label " + LabelClass);
            builder.AddContent(7, Label);
            builder.AddMarkupContent(8, "\r\n            <div class=\"input-background\"></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n    ");

            builder.OpenComponent<SNumericKeyPadInput>(10);
            builder.AddComponentParameter(11, "Value", Value);
            builder.AddComponentParameter(12, "ValueChanged", ValueChanged);
            builder.AddComponentParameter(13, "OnEnterKeyDown", OnEnterKeyDown);
            builder.AddComponentParameter(14, "OnValueHasChanged", OnValueHasChanged);
            builder.AddComponentParameter(15, "Id", Id);
            builder.AddComponentParameter(16, "InputEnabled", InputEnabled);
            builder.AddComponentParameter(17, "KeyPadIsVisible", KeyPadIsVisible);
            builder.AddComponentParameter(18, "NumberOfDecimals", NumberOfDecimals);
            // Parameters are matched to the child's properties by name, so this string must keep
            // the child's spelling; renaming the property here alone would still compile.
            builder.AddComponentParameter(19, "DebouceDelay", DebouceDelay);
            builder.AddComponentParameter(20, "Format", Format);
            builder.AddComponentParameter(21, "Min", Min);
            builder.AddComponentParameter(22, "Max", Max);
            builder.AddComponentParameter(23, "MinValue", MinValue);
            builder.AddComponentParameter(24, "MaxValue", MaxValue);
            builder.AddComponentParameter(25, "ReadOnly", ReadOnly);
            // The cast holds because the capture belongs to the SNumericKeyPadInput frame opened
            // just above.
            builder.AddComponentReferenceCapture(26, component => NumericKeyPadInput = (SNumericKeyPadInput)component);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private Task OnFieldClick(MouseEventArgs args)
        {
            return FieldClick.InvokeAsync((args, this));
        }

        public Task Focus()
        {
            // Delegates focus to the child and throws NullReferenceException if called before the
            // first render has filled NumericKeyPadInput.
            return NumericKeyPadInput.FocusAsync();
        }
    }
}
