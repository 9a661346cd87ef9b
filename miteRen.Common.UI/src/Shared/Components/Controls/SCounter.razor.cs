/*
 * Renders a minus button, the current count and a plus button inside an overlay div, then an
 * inline style block. Clicks run Decrease or Increase, which change CounterValue in place and pass
 * the new number to CounterValueChanged, so a parent can bind CounterValue both ways. MinValue is
 * the lower bound. Enabled gates only the click handlers, not the markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Common.UI.Shared.Components.Controls;

/// <summary>
/// Plus/minus counter whose buttons stop click propagation so a surrounding clickable tile does not
/// also react.
/// </summary>
public class SCounter : ComponentBase
{
    /// <summary>
    /// The style block is written out as markup after the control on every render. It targets plain
    /// class names, so it also affects any other element on the page that uses them.
    /// </summary>
    private const string CounterStyle =
        "<style>\r\n" +
        "    /* overlay container */\r\n" +
        "    .counter-overlay {\r\n" +
        "        position: relative;\r\n" +
        "        display: flex;\r\n" +
        "        justify-content: space-between;\r\n" +
        "        align-items: center;\r\n" +
        "        padding: 2px 6px;\r\n" +
        "        border-radius: 6px;\r\n" +
        "        background: rgba(0, 0, 0, 0.25);\r\n" +
        "        backdrop-filter: blur(2px);\r\n" +
        "        width: calc(100% - 10px);\r\n" +
        "        right: 4px;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    /* value */\r\n" +
        "    .counter-value {\r\n" +
        "        color: white;\r\n" +
        "        font-weight: 600;\r\n" +
        "        font-size: 14px;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    /* +/- buttons */\r\n" +
        "    .counter-button {\r\n" +
        "        width: 24px;\r\n" +
        "        height: 24px;\r\n" +
        "        border: none;\r\n" +
        "        border-radius: 4px;\r\n" +
        "        background: rgba(255,255,255,0.2);\r\n" +
        "        color: white;\r\n" +
        "        font-size: 16px;\r\n" +
        "        font-weight: bold;\r\n" +
        "        cursor: pointer;\r\n" +
        "        display: flex;\r\n" +
        "        align-items: center;\r\n" +
        "        justify-content: center;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .counter-button:hover {\r\n" +
        "        background: rgba(255,255,255,0.35);\r\n" +
        "    }\r\n" +
        "</style>";

    /// <summary>
    /// Raised after each handled click with the value after the change, so the parent always gets
    /// the clamped number.
    /// </summary>
    [Parameter]
    public EventCallback<int> CounterValueChanged { get; set; }

    [Parameter] 
    public bool Enabled { get; set; } = true;

    [Parameter]
    public int CounterValue { get; set; }

    /// <summary>
    /// The bound is applied only in OnInitialized and Decrease. A value below it that the parent
    /// passes on a later render is shown as given.
    /// </summary>
    [Parameter]
    public int MinValue { get; set; } = 1;


    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "counter-overlay");

        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "counter-button");
        // Creating the callback with this as receiver makes the component re-render after the
        // handler finishes, so the span shows the new count without an explicit StateHasChanged.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Decrease));
        builder.AddEventStopPropagationAttribute(5, "onclick", true);
        builder.AddMarkupContent(6, "\r\n        −\r\n    ");
        builder.CloseElement();

        builder.AddMarkupContent(7, "\r\n\r\n    ");

        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "counter-value");
        // The int is rendered as text, and the displayed number is whatever CounterValue holds at
        // render time.
        builder.AddContent(10, CounterValue);
        builder.CloseElement();

        builder.AddMarkupContent(11, "\r\n\r\n    ");

        builder.OpenElement(12, "button");
        builder.AddAttribute(13, "class", "counter-button");
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Increase));
        builder.AddEventStopPropagationAttribute(15, "onclick", true);
        builder.AddMarkupContent(16, "\r\n        +\r\n    ");
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(17, "\r\n\r\n\r\n");
        builder.AddMarkupContent(18, CounterStyle);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The lower limit is also enforced at start-up; with the default of 1 an initial 0 becomes
        // 1.
        CounterValue = Math.Max(CounterValue, MinValue);
    }

    private async Task Increase()
    {
        // When disabled the buttons still render and take clicks but change nothing and raise no
        // event.
        if (!Enabled) return;
        
        // There is no upper limit; repeated clicks past int.MaxValue wrap to a negative number.
        CounterValue++;

        // For example, with CounterValue 3 one click sets it to 4 and passes 4 to the parent.
        await CounterValueChanged.InvokeAsync(CounterValue);
    }

    private async Task Decrease()
    {
        if (!Enabled) return;
        
        // Decrease stops at MinValue; the change
        // event fires even when nothing changed.
        if (CounterValue > MinValue) CounterValue--;

        // With MinValue 1 and CounterValue 2, the first click passes 1 and a second click passes 1
        // again.
        await CounterValueChanged.InvokeAsync(CounterValue);
    }
}
