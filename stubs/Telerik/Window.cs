// Stand-in for Telerik UI for Blazor windows (not served): TelerikWindow and TelerikDialog as modal divs,
// plus the notification and tooltip components the code places.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    internal static class WindowMarkup
    {
        /// <summary>The theme's overlay: it covers the page behind a modal window or an open drawer (no theme CSS is served here).</summary>
        public static void Overlay(RenderTreeBuilder b, int sequence, int zIndex, EventCallback? onclick)
        {
            b.OpenRegion(sequence);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-overlay");
            b.AddAttribute(2, "style", $"position:fixed;top:0;left:0;width:100%;height:100%;z-index:{zIndex};background:#000;opacity:.3;");
            if (onclick != null) b.AddAttribute(3, "onclick", onclick.Value);
            b.CloseElement();
            b.CloseRegion();
        }

        /// <summary>Overlay plus a window div with title bar, content and optional footer.</summary>
        public static void Modal(RenderTreeBuilder b, string cls, object? title, RenderFragment content, RenderFragment? footer,
            RenderFragment? actions = null, string? style = null, string? id = null, bool overlay = true, Action? overlayClick = null, object? receiver = null)
        {
            if (overlay)
                Overlay(b, 0, 10001, overlayClick != null ? EventCallback.Factory.Create(receiver!, overlayClick) : null);
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "telerik-blazor k-window " + cls);
            b.AddAttribute(5, "role", "dialog");
            if (id != null) b.AddAttribute(6, "id", id);
            b.AddAttribute(7, "style", "position:fixed;z-index:10002;" + (style ?? "top:50%;left:50%;transform:translate(-50%,-50%);"));
            if (title != null || actions != null)
            {
                b.OpenElement(8, "div");
                b.AddAttribute(9, "class", "k-window-titlebar");
                b.OpenElement(10, "span");
                b.AddAttribute(11, "class", "k-window-title");
                if (title is RenderFragment rf) b.AddContent(12, rf); else b.AddContent(13, title?.ToString());
                b.CloseElement();
                b.OpenElement(14, "div");
                b.AddAttribute(15, "class", "k-window-titlebar-actions");
                b.AddContent(16, actions);
                b.CloseElement();
                b.CloseElement();
            }
            b.OpenElement(17, "div");
            b.AddAttribute(18, "class", "k-window-content");
            b.AddContent(19, content);
            b.CloseElement();
            if (footer != null)
            {
                b.OpenElement(20, "div");
                b.AddAttribute(21, "class", "k-actions k-dialog-actions");
                b.AddContent(22, footer);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class TelerikWindow : TelerikComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? MinWidth { get; set; }
        [Parameter] public string? MaxWidth { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? MinHeight { get; set; }
        [Parameter] public string? MaxHeight { get; set; }
        [Parameter] public string? Top { get; set; }
        [Parameter] public EventCallback<string> TopChanged { get; set; }
        [Parameter] public string? Left { get; set; }
        [Parameter] public EventCallback<string> LeftChanged { get; set; }
        [Parameter] public bool Modal { get; set; }
        /// <summary>
        /// Resizable and Draggable are accepted but ignored here, so the window can be neither
        /// resized nor dragged as Telerik allows, and TopChanged and LeftChanged are never raised.
        /// </summary>
        [Parameter] public bool Resizable { get; set; }
        [Parameter] public bool Draggable { get; set; }
        [Parameter] public bool CloseOnOverlayClick { get; set; }
        [Parameter] public RenderFragment? WindowTitle { get; set; }
        [Parameter] public RenderFragment? WindowActions { get; set; }
        [Parameter] public RenderFragment? WindowContent { get; set; }

        public async Task CloseAsync()
        {
            Visible = false;
            await VisibleChanged.InvokeAsync(false);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            var pos = string.IsNullOrEmpty(Top) && string.IsNullOrEmpty(Left) ? null : $"top:{Top};left:{Left};";
            var style = pos + StyleOf("width", Width) + StyleOf("min-width", MinWidth) + StyleOf("max-width", MaxWidth)
                        + StyleOf("height", Height) + StyleOf("min-height", MinHeight) + StyleOf("max-height", MaxHeight);
            b.OpenComponent<CascadingValue<TelerikWindow>>(0);
            b.AddComponentParameter(1, "Value", this);
            b.AddComponentParameter(2, "IsFixed", true);
            b.AddComponentParameter(3, "ChildContent", (RenderFragment)(c => WindowMarkup.Modal(c, Class ?? "", WindowTitle, WindowContent ?? (_ => { }), null,
                WindowActions, pos == null ? (style.Length > 0 ? "top:50%;left:50%;transform:translate(-50%,-50%);" + style : null) : style,
                Id, Modal, CloseOnOverlayClick ? () => _ = CloseAsync() : null, this)));
            b.CloseComponent();
        }
    }

    public class WindowAction : TelerikComponentBase
    {
        [CascadingParameter] public TelerikWindow? Window { get; set; }
        [Parameter] public string? Name { get; set; }
        [Parameter] public bool Hidden { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Hidden) return;
            b.OpenElement(0, "button");
            Attrs(b, "k-button k-button-flat k-window-titlebar-action");
            b.AddAttribute(5, "title", Name);
            b.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, async () =>
            {
                // Only the Close action does anything in this stub; Telerik's built-in Minimize,
                // Maximize and Restore actions act on the window, but here they render as a button
                // labelled with their name and do nothing.
                if (Name == "Close" && Window != null) await Window.CloseAsync();
            }));
            b.AddContent(7, Name == "Close" ? "×" : Name);
            b.CloseElement();
        }
    }

    public class TelerikDialog : TelerikComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public bool ShowCloseButton { get; set; } = true;
        [Parameter] public bool CloseOnOverlayClick { get; set; }
        [Parameter] public RenderFragment? DialogTitle { get; set; }
        [Parameter] public RenderFragment? DialogContent { get; set; }
        [Parameter] public RenderFragment? DialogButtons { get; set; }

        private async Task Close()
        {
            Visible = false;
            await VisibleChanged.InvokeAsync(false);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            RenderFragment? actions = ShowCloseButton ? a =>
            {
                a.OpenElement(0, "button");
                a.AddAttribute(1, "class", "k-button k-button-flat k-window-titlebar-action");
                a.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, Close));
                a.AddContent(3, "×");
                a.CloseElement();
            } : null;
            WindowMarkup.Modal(b, "k-dialog " + Class, (object?)DialogTitle ?? Title, DialogContent ?? (_ => { }), DialogButtons, actions,
                StyleOf("width", Width) + StyleOf("height", Height) is { Length: > 0 } s ? "top:50%;left:50%;transform:translate(-50%,-50%);" + s : null,
                Id, true, CloseOnOverlayClick ? () => _ = Close() : null, this);
        }
    }

    public class TelerikNotification : TelerikComponentBase
    {
        private readonly List<string> _messages = new();

        public void Show(string text)
        {
            // Messages are never removed in this stub, so every shown text stays on screen;
            // Telerik closes each notification by itself after a timeout unless told otherwise.
            _messages.Add(text);
            InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-notification-group");
            foreach (var m in _messages)
            {
                b.OpenElement(5, "div");
                b.AddAttribute(6, "class", "k-notification");
                b.AddContent(7, m);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>Targets keep their native title tooltip; nothing else is drawn.</summary>
    public class TelerikTooltip : TelerikComponentBase
    {
        [Parameter] public string? TargetSelector { get; set; }
        [Parameter] public TooltipPosition Position { get; set; }
        [Parameter] public TooltipShowEvent ShowOn { get; set; }
        [Parameter] public RenderFragment<TooltipTemplateContext>? Template { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) { }
    }

    public class TooltipTemplateContext
    {
        public Dictionary<string, string> DataAttributes { get; set; } = new();
        public string? Title { get; set; }
    }
}
