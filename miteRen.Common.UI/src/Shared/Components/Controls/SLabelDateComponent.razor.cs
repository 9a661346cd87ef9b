/*
 * Draws the same labelled paragraph as the other label controls, but puts caller-supplied content
 * where they place a Telerik input, so any date editor can be wrapped. Clicks on the paragraph are
 * reported through FieldClick with this wrapper as sender. Enter pressed anywhere inside the
 * paragraph bubbles up to OnKeyDown and raises OnEnterKeyDown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Utils;
using Microsoft.JSInterop;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class SLabelDateComponent<T> : ComponentBase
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

    [Parameter]
    public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }

    [Parameter]
    public RenderFragment? RenderFragment { get; set; }

    /// <summary>
    /// Only Enter is handled and other keys fall through. HasDelegate skips the call when no
    /// handler is bound, and the callback is raised with no argument.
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

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
        builder.AddAttribute(2, "class", "label-input");
        // Listening on the paragraph catches keydown events that bubble up from the inner content.
        builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "label-container");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "input-label");
        builder.AddContent(8, Label);
        builder.AddMarkupContent(9, "\r\n            <div class=\"input-background\"></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10, "\r\n\r\n    ");

        // When RenderFragment is null, only the label is drawn.
        builder.AddContent(11, RenderFragment);

        builder.CloseElement();
    }
}
