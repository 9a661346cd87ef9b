/*
 * Renders a labelled Telerik date-time picker inside a paragraph, and reports that paragraph's
 * clicks and key presses to the parent through FieldClick. Value, ValueChanged and ReadOnly are
 * passed straight to the picker, which shows values as day.month.year with 24-hour time. Pressing
 * Enter also raises OnEnterKeyDown. The picker instance is captured during rendering so that Focus
 * can forward to it, which means Focus works only after the first render.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Utils;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    public class SLabelDateTimePicker<T> : ComponentBase
    {
        [Parameter] public T Value { get; set; }

        [Parameter] public EventCallback<T> ValueChanged { get; set; }

        [Parameter] public EventCallback<(MouseEventArgs, ComponentBase)> FieldClick { get; set; }

        [Parameter] public EventCallback<object> OnEnterKeyDown { get; set; }

        [Parameter] public bool ReadOnly { get; set; }

        public TelerikDateTimePicker<T> DateTimePicker { get; private set; }

        [Parameter] public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }

        [Inject] IJSRuntime JS { get; set; }

        [Parameter] public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Each instance gets a fresh UUID unless the parent supplies an Id, and it is passed on as
        /// the picker's element id.
        /// </summary>
        [Parameter] public string Id { get; set; } = GuidHelper.GetUUID();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
            builder.AddAttribute(2, "class", "label-input");
            builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "input-label-container");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "input-label");
            builder.AddContent(8, Label);
            builder.AddMarkupContent(9, "\r\n            <div class=\"input-background\"></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(10, "\r\n    ");

            builder.OpenComponent<TelerikDateTimePicker<T>>(11);
            builder.AddComponentParameter(12, "Value", Value);
            builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<T>(this, ValueChanged));
            builder.AddComponentParameter(14, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(15, "Id", Id);
            builder.AddComponentParameter(16, "Format", "dd.MM.yyyy HH:mm:ss");
            // Blazor fills this reference after the render completes, so DateTimePicker stays null
            // until the component has rendered once.
            builder.AddComponentReferenceCapture(17, reference => DateTimePicker = (TelerikDateTimePicker<T>)reference);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private Task OnFieldClick(MouseEventArgs args)
        {
            return FieldClick.InvokeAsync((args, this));
        }

        private async Task OnKeyDown(KeyboardEventArgs args)
        {
            // Every key press counts as a field interaction and is reported before the Enter
            // check, with null mouse args because it came from the keyboard.
            await FieldClick.InvokeAsync((null, this));
            // Both keys are recognised: Key covers the main Enter key and Code covers the numeric
            // keypad's Enter.
            if (args.Key == "Enter" || args.Code == "NumpadEnter")
                await OnEnterKeyDown.InvokeAsync(args);
        }

        public Task Focus()
        {
            // Relies on the captured reference, so calling this before the first render finds
            // DateTimePicker still null.
            return DateTimePicker.FocusAsync();
        }

    }
}
