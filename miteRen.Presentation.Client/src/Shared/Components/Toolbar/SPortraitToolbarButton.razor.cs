/*
 * Renders a single toolbar button as a clickable div. Inside are an optional icon span, an
 * optional text span and any child content, in that order. The icon is not an image element: its
 * URL goes into a CSS custom property that the toolbar's mask styles read.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Presentation.Client.Shared.Components.Toolbar;

public class SPortraitToolbarButton : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", GetButtonClass());
        __builder.AddAttribute(2, "style", Style);
        // The mouse event data is dropped, and clicks simply invoke OnClick.
        __builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        // A null, empty or whitespace IconPath omits the icon span entirely, as a blank Text does
        // for the label below.
        if (!string.IsNullOrWhiteSpace(IconPath))
        {
            __builder.OpenElement(4, "span");
            __builder.AddAttribute(5, "class", "toolbar-btn-icon");
            __builder.AddAttribute(6, "style", GetIconStyle());
            __builder.AddAttribute(7, "aria-hidden", "true");
            __builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(Text))
        {
            __builder.OpenElement(8, "span");
            __builder.AddAttribute(9, "class", "toolbar-btn-text");
            __builder.AddContent(10, Text);
            __builder.CloseElement();
        }

        __builder.AddContent(11, ChildContent);
        __builder.CloseElement();
    }
    [Parameter]
    public string Class { get; set; } = string.Empty;
    [Parameter]
    public string Style { get; set; } = string.Empty;
    [Parameter]
    public string IconPath { get; set; } = string.Empty;
    [Parameter]
    public string Text { get; set; } = string.Empty;
    [Parameter]
    public EventCallback OnClick { get; set; }
    [Parameter]
    public bool UsePrimaryColor { get; set; }
    [Parameter]
    public RenderFragment ChildContent { get; set; }
    /// <summary>
    /// With UsePrimaryColor false and Class "wide" this returns "toolbar-btn toolbar-btn-muted
    /// wide". A blank Class adds nothing.
    /// </summary>
    private string GetButtonClass()
    {
        var classList = new List<string> { "toolbar-btn" };
        classList.Add(UsePrimaryColor ? "toolbar-btn-primary" : "toolbar-btn-muted");

        if (!string.IsNullOrWhiteSpace(Class))
            classList.Add(Class);

        return string.Join(" ", classList);
    }
    /// <summary>
    /// An IconPath of "ico/x.svg" yields "--toolbar-btn-icon-url: url('ico/x.svg');", with the path
    /// inserted unchanged inside single quotes.
    /// </summary>
    private string GetIconStyle()
    {
        if (!string.IsNullOrWhiteSpace(IconPath))
            return $"--toolbar-btn-icon-url: url('{IconPath}');";

        return string.Empty;
    }
}
