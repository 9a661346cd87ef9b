/*
 * Shows a panel that slides down from the top of the viewport, with a chevron button that opens it
 * and another that closes it. IsExpanded drives the layout: while it is true, a backdrop is drawn
 * behind the panel, the panel gets the expanded height, and the close button and its border strip
 * move to the panel's lower edge with a matching transition. The style block is emitted on every
 * render, even when IsVisible is false.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Buttons;
using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Layout;

public class TopSideNav : ComponentBase
{
    [Parameter]
    public bool IsVisible { get; set; } = true;

    [Parameter]
    public bool IsExpanded { get; set; } = false;

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public bool DeferredChildRender { get; set; } = true;

    [Parameter]
    public string ExpandMenuTitle { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsVisible)
        {
            // The backdrop exists only while the panel is expanded, and clicking it collapses the
            // panel through the same path as the close button.
            if (IsExpanded)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "backdrop");
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackdropClicked));
                builder.CloseElement();
            }

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", $"sidenav {(IsExpanded ? "expanded" : "")}");
            builder.OpenElement(5, "div");
            // With DeferredChildRender on, collapsed content is still rendered but set to display
            // none; with it off, the content stays displayed and is clipped by the zero-height
            // panel's hidden overflow.
            builder.AddAttribute(6, "class", DeferredChildRender && !IsExpanded ? "hidden" : "");
            builder.AddContent(7, ChildContent);
            builder.CloseElement();
            builder.CloseElement();

            // While collapsed, the 4px strip sits at top -100px. When expanded, the strip moves to
            // 80vh divided by the zoom minus 4px and the button to the same value minus 2px, and
            // the strip's higher z-index draws it over the button's top edge.
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", GetCloseButtonTopBorderClass());
            builder.OpenComponent<SWhiteButton>(10);
            builder.AddComponentParameter(11, "Class", GetCloseButtonClass());
            builder.AddComponentParameter(12, "Icon", FontIcon.ChevronUp);
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseClicked));
            builder.CloseComponent();
            builder.CloseElement();

            // The title fragment has its own builder, so its sequence number only needs to stay
            // stable within that fragment.
            RenderFragment expandTitle = titleBuilder => titleBuilder.AddContent(19, ExpandMenuTitle);

            // The expand button is rendered whenever the nav is visible, including while expanded,
            // and its z-index of 10000 places it below the panel's 10001.
            builder.OpenComponent<SWhiteButton>(14);
            builder.AddComponentParameter(15, "Class", "btnExpandStyle");
            builder.AddComponentParameter(16, "Icon", FontIcon.ChevronDown);
            builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnExpandClicked));
            builder.AddComponentParameter(18, "ChildContent", expandTitle);
            builder.CloseComponent();
        }

        // Emitted outside the IsVisible check, so these rules stay on the page when the nav is
        // hidden. Sizes divide by the --zoom custom property; if it is undefined, those
        // declarations are invalid at computed-value time.
        builder.AddMarkupContent(20, """
            <style>
                .btnExpandStyle {
                    width: 150px;
                    height: 30px;
                    position: fixed;
                    left: calc(46vw / var(--zoom));
                    top: -2px;
                    font-weight: 500 !important;
                    z-index: 10000;
                }

                .btnExpandStyle .k-icon {
                    font-size: 24px;
                }

                .btnClose {
                    width: 100px;
                    height: 30px;
                    left: calc(calc(50vw / var(--zoom)) - 50px);
                    position: fixed;
                    z-index: 10000;
                    border-top: none;
                }

                .btnClose .k-icon {
                    font-size: 24px;
                }

                .btnCloseExpanded {
                    top: calc(calc(80vh / var(--zoom)) - 2px);
                    transition: top 0.5s;
                }

                .btnCloseTopBorder {
                    background-color: #ffffffff;
                    width: 100px;
                    height: 4px;
                    position: fixed;
                    left: calc(calc(50vw / var(--zoom)) - 50px);
                    top: -100px;
                    z-index: 10001;
                }

                .btnCloseTopBorderExpanded {
                    top: calc(calc(80vh / var(--zoom)) - 4px);
                    transition: top 0.5s;
                }

                .sidenav {
                    width: calc(100vw / var(--zoom));
                    height: 0;
                    position: fixed;
                    z-index: 10001;
                    top: 0;
                    left: 0;
                    background-color: #ffffffff;
                    overflow-x: hidden;
                    overflow-y: hidden;
                    transition: height 0.5s;
                    box-shadow: 0px 1px 3px #00000029 !important;
                }

                .sidenavContent {
                    width: 100%;
                    height: 100%;
                }

                .expanded {
                    height: calc(80vh / var(--zoom));
                    transition: height 0.5s;
                }

                .backdrop {
                    width: calc(100vw / var(--zoom));
                    height: calc(100vh / var(--zoom));
                    position: fixed;
                    z-index: 9000;
                    top: 0;
                    left: 0;
                    background-color: #7575757f;
                    overflow-x: hidden;
                    overflow-y: hidden;
                    transition: height 0.5s;
                }

                .hidden {
                    display: none;
                }
            </style>
            """);
    }

    /// <summary>
    /// The handlers only change IsExpanded. Because the EventCallbacks are created with this
    /// component as receiver, ComponentBase re-renders after each one.
    /// </summary>
    protected void OnExpandClicked()
    {
        IsExpanded = true;
    }

    protected void OnCloseClicked()
    {
        IsExpanded = false;
    }

    protected void OnBackdropClicked()
    {
        OnCloseClicked();
    }

    /// <summary>
    /// Show and Hide do not call StateHasChanged, so outside an event handler they change
    /// IsExpanded without re-rendering. If the parent passes IsExpanded, its next render resets the
    /// value.
    /// </summary>
    public void Show()
    {
        OnExpandClicked();
    }

    public void Hide()
    {
        OnCloseClicked();
    }

    /// <summary>
    /// Gives "btnClose", or "btnClose btnCloseExpanded" while the panel is expanded.
    /// </summary>
    protected string GetCloseButtonClass()
    {
        StringBuilder sb = new StringBuilder("btnClose");

        if (IsExpanded)
        {
            sb.Append(" btnCloseExpanded");
        }

        return sb.ToString();
    }

    protected string GetCloseButtonTopBorderClass()
    {
        StringBuilder sb = new StringBuilder("btnCloseTopBorder");

        if (IsExpanded)
        {
            sb.Append(" btnCloseTopBorderExpanded");
        }
        return sb.ToString();
    }
}
