// Stand-in for Telerik UI for Blazor buttons and toolbar (not served), rendering plain buttons.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components.Common.Icon;

namespace Telerik.Blazor.Components
{
    public class TelerikButton : TelerikComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public object? Icon { get; set; }
        [Parameter] public string? FillMode { get; set; }
        [Parameter] public string? ThemeColor { get; set; }
        [Parameter] public string? Rounded { get; set; }
        [Parameter] public string? Size { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public ButtonType ButtonType { get; set; } = ButtonType.Submit;
        [Parameter] public string? Title { get; set; }

        private ElementReference _element;

        public Task FocusAsync() => _element.FocusAsync().AsTask();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "button");
            // Unlike the library, which adds medium size and rounding classes when Size or Rounded
            // is unset, this stub adds no size or rounding class in that case.
            Attrs(b, $"k-button k-button-{FillMode ?? "solid"}-{ThemeColor ?? "base"}" + (Size != null ? $" k-button-{Size}" : "") + (Rounded != null ? $" k-rounded-{Rounded}" : ""));
            b.AddAttribute(5, "type", ButtonType.ToString().ToLowerInvariant());
            b.AddAttribute(6, "title", Title);
            b.AddAttribute(7, "disabled", !Enabled);
            b.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnClick.InvokeAsync(e)));
            b.AddElementReferenceCapture(9, e => _element = e);
            TelerikIcon.Render(b, Icon);
            b.OpenElement(10, "span");
            b.AddAttribute(11, "class", "k-button-text");
            b.AddContent(12, ChildContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class TelerikSplitButton : TelerikComponentBase
    {
        [Parameter] public RenderFragment? SplitButtonContent { get; set; }
        [Parameter] public RenderFragment? SplitButtonItems { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string? Title { get; set; }
        [Parameter] public object? Icon { get; set; }
        internal bool Open { get; set; }

        internal void Toggle(bool open) { Open = open; StateHasChanged(); }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-split-button k-button-group", "position:relative;display:inline-flex;");
            b.OpenElement(5, "button");
            b.AddAttribute(6, "class", "k-button k-button-solid-base");
            b.AddAttribute(7, "type", "button");
            b.AddAttribute(8, "title", Title);
            b.AddAttribute(9, "disabled", !Enabled);
            b.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnClick.InvokeAsync(e)));
            TelerikIcon.Render(b, Icon);
            b.AddContent(11, SplitButtonContent);
            b.CloseElement();
            b.OpenElement(12, "button");
            b.AddAttribute(13, "class", "k-button k-split-button-arrow");
            b.AddAttribute(14, "type", "button");
            b.AddAttribute(15, "disabled", !Enabled);
            b.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => Toggle(!Open)));
            b.AddContent(17, "▾");
            b.CloseElement();
            b.OpenElement(18, "ul");
            b.AddAttribute(19, "class", "k-menu-group k-popup");
            // The item list is only shown or hidden through Open. Unlike the library's popup, it
            // does not close on a click outside; only the arrow button or an item click closes it.
            b.AddAttribute(20, "style", "position:absolute;top:100%;right:0;z-index:100;" + (Open ? "" : "display:none;"));
            b.OpenComponent<CascadingValue<TelerikSplitButton>>(21);
            b.AddComponentParameter(22, "Value", this);
            b.AddComponentParameter(23, "IsFixed", true);
            b.AddComponentParameter(24, "ChildContent", SplitButtonItems);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class SplitButtonItem : TelerikComponentBase
    {
        [CascadingParameter] public TelerikSplitButton? Parent { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "li");
            Attrs(b, "k-item k-menu-item");
            b.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async e =>
            {
                if (!Enabled) return;
                Parent?.Toggle(false);
                await OnClick.InvokeAsync(e);
            }));
            b.AddContent(6, ChildContent);
            b.CloseElement();
        }
    }

    public class TelerikToolBar : TelerikComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        /// <summary>
        /// OverflowMode, Adaptive and the items' Overflow are accepted but ignored. Unlike the
        /// library, items never move into an overflow menu when the toolbar runs out of room.
        /// </summary>
        [Parameter] public ToolBarOverflowMode OverflowMode { get; set; }
        [Parameter] public bool Adaptive { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-toolbar", "display:flex;align-items:center;");
            b.AddAttribute(5, "role", "toolbar");
            b.AddContent(6, ChildContent);
            b.CloseElement();
        }
    }

    public class ToolBarButton : TelerikButton
    {
        [Parameter] public ToolBarItemOverflow Overflow { get; set; }
        [Parameter] public bool Selected { get; set; }
    }

    public class ToolBarSpacer : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "k-spacer");
            b.AddAttribute(2, "style", "flex:1 1 auto;");
            b.CloseElement();
        }
    }

    public class ToolBarTemplateItem : TelerikComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public ToolBarItemOverflow Overflow { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-toolbar-item");
            b.AddContent(5, ChildContent);
            b.CloseElement();
        }
    }
}
