/*
 * Wraps a TelerikDatePicker<T> in a labelled paragraph, passing down Value, ReadOnly and Id and
 * routing the picker's changes to the parent's ValueChanged. Unlike the date input wrapper it
 * takes no Class, Width or Placeholder, so the paragraph always carries just the label-input
 * class. Paragraph clicks reach FieldClick with this wrapper as sender, and Enter inside the
 * paragraph raises OnEnterKeyDown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using miteRen.Common.Utils;
using Microsoft.JSInterop;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class SLabelDatePicker<T> : ComponentBase
{
    [Parameter]
    public T Value { get; set; }

    [Parameter]
    public EventCallback<T> ValueChanged { get; set; }

    [Parameter]
    public string Label { get; set; } = string.Empty;

    [Parameter]
    public string Id { get; set; } = GuidHelper.GetUUID();

    [Parameter]
    public EventCallback<(MouseEventArgs, ComponentBase)> FieldClick { get; set; }
    private Task OnFieldClick(MouseEventArgs args) => FieldClick.InvokeAsync((args, this));

    [Parameter]
    public EventCallback<object> OnEnterKeyDown { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; } = false;

    [Inject]
    private IJSRuntime JS { get; set; }

    /// <summary>
    /// Filled by the reference capture while rendering, and null before the first render.
    /// </summary>
    public TelerikDatePicker<T> DatePicker { get; private set; }

    [Parameter]
    public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }

    /// <summary>
    /// Only Enter is acted on. The callback is skipped when unbound and raised with no argument.
    /// </summary>
    private async Task OnKeyDown(KeyboardEventArgs args)
    {
        switch (args.Key)
        {
            case "Enter":
                if (OnEnterKeyDown.HasDelegate)
                {
                    await OnEnterKeyDown.InvokeAsync();
                }
                break;
        }
    }

    /// <summary>
    /// Depends on DatePicker being captured, so it is usable only once the component has rendered.
    /// </summary>
    public Task Focus() => DatePicker.FocusAsync();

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

        builder.OpenComponent<TelerikDatePicker<T>>(11);
        builder.AddComponentParameter(12, "Value", Value);
        // This wrapper keeps no copy of the chosen date. The parent supplies the updated Value on
        // its next render.
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<T>(this, ValueChanged));
        builder.AddComponentParameter(14, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(15, "Id", Id);
        builder.AddComponentReferenceCapture(16, component => DatePicker = (TelerikDatePicker<T>)component);
        builder.CloseComponent();

        builder.CloseElement();
    }
}
