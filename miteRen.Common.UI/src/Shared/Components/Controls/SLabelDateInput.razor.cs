/*
 * Puts a labelled paragraph around a TelerikDateInput<T>, passing it Value, ReadOnly, Id, Width
 * and Placeholder and sending its changes to the parent's ValueChanged. The input is captured into
 * DateInput while rendering, which lets Focus and outside callers reach it. Paragraph clicks go to
 * FieldClick with this wrapper as sender, and Enter pressed inside the paragraph raises
 * OnEnterKeyDown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using miteRen.Common.Utils;
using Microsoft.JSInterop;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class SLabelDateInput<T> : ComponentBase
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
    public string Width { get; set; } = string.Empty;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string Placeholder { get; set; } = string.Empty;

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
    /// Assigned by the reference capture in BuildRenderTree, so it stays null until the first
    /// render completes.
    /// </summary>
    public TelerikDateInput<T> DateInput { get; private set; }

    [Parameter]
    public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }

    /// <summary>
    /// Reacts only to Enter and raises OnEnterKeyDown with no argument, skipping the call when
    /// nothing is bound.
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
    /// Relies on DateInput having been captured, so it is usable only after this component has
    /// rendered.
    /// </summary>
    public Task Focus() => DateInput.FocusAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
        builder.AddAttribute(2, "class", "label-input " + Class);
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

        builder.OpenComponent<TelerikDateInput<T>>(11);
        builder.AddComponentParameter(12, "Value", Value);
        // The new value is not stored here. Value changes only when the parent re-renders this
        // component with the bound value.
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<T>(this, ValueChanged));
        builder.AddComponentParameter(14, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(15, "Id", Id);
        builder.AddComponentParameter(16, "Width", Width);
        builder.AddComponentParameter(17, "Placeholder", Placeholder);
        builder.AddComponentReferenceCapture(18, component => DateInput = (TelerikDateInput<T>)component);
        builder.CloseComponent();

        builder.CloseElement();
    }
}
