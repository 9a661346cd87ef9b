/*
 * Lays out a full-viewport row with optional left and right panels, where the right panel can be
 * expanded into a fixed overlay above a dimming backdrop and later restored. ExpandRightContent
 * and StretchRightContent switch the right panel's class and IsExpanded, request a rerender, and
 * report the new state through OnResized. Clicking the backdrop, which is only rendered while
 * expanded, calls StretchRightContent. All class names and selectors carry the Id set in
 * OnInitializedAsync, and every size is divided by the CSS variable --zoom, which is expected to
 * come from an enclosing style.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Utils;
using System.Globalization;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Layout
{
    public class LeftRightLayout : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", Id + "lr_container");
            // The backdrop is rendered only while expanded; its fixed position and z-index 100
            // keep it below the expanded right panel at z-index 200.
            if (IsExpanded)
            {
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", Id + "backdrop");
                __builder.AddAttribute(4, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.OnBackdropClicked));
                __builder.CloseElement();
            }
            if ((LeftContent != null))
            {
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "class", Id + "lr_left");
                __builder.AddContent(7, LeftContent);
                __builder.CloseElement();
            }

            if ((RightContent != null))
            {
                __builder.OpenElement(8, "div");
                // ClassRight from the parent is appended after the internal class string, which
                // holds one class normally and two while expanded.
                __builder.AddAttribute(9, "class", this.GetRightContentClass() + " " + this.ClassRight);
                __builder.AddContent(10, RightContent);
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n\r\n\r\n");
            __builder.OpenElement(12, "style");
            __builder.AddMarkupContent(13, "\r\n\r\n    .");
            __builder.AddContent(14, Id);
            __builder.AddMarkupContent(15, "lr_container {\r\n        display: flex; /* displays flex-items (children) inline */\r\n        flex-direction: row; /* stacks them horizontaly */\r\n        width: calc(100vw / var(--zoom));\r\n        height: calc(100vh / var(--zoom));\r\n        overflow: hidden;\r\n    }\r\n\r\n    .");
            __builder.AddContent(16, Id);
            __builder.AddMarkupContent(17, "lr_left {\r\n        width: calc(" );
            // Invariant culture keeps a dot as the decimal separator, so 33.5 becomes 33.5vw under
            // any locale; the right rule below then gets 66.5vw, each divided by --zoom.
            __builder.AddContent(18, LeftWidthPercent.ToString(System.Globalization.CultureInfo.InvariantCulture) + "vw");
            __builder.AddMarkupContent(19, " / var(--zoom));\r\n        height: calc(100vh / var(--zoom));\r\n    }\r\n\r\n    .");
            __builder.AddContent(20, Id);
            __builder.AddMarkupContent(21, "lr_right {\r\n        width: calc(" );
            __builder.AddContent(22, (100m - LeftWidthPercent).ToString(System.Globalization.CultureInfo.InvariantCulture) + "vw");
            __builder.AddMarkupContent(23, " / var(--zoom));\r\n        height: calc(100vh / var(--zoom));\r\n    }\r\n\r\n    .");
            __builder.AddContent(24, Id);
            // Added on top of lr_right while expanded: the panel is pinned to the top right and
            // widened to 90vw, with the width change animated over half a second.
            __builder.AddMarkupContent(25, "lr_right_expanded {\r\n        position: fixed;\r\n        right: 0px;\r\n        top: 0px;\r\n        width: calc(90vw / var(--zoom));\r\n        transition: width 0.5s;\r\n        z-index: 200;\r\n    }\r\n    .");
            __builder.AddContent(26, Id);
            __builder.AddMarkupContent(27, "backdrop {\r\n        width: calc(100vw / var(--zoom));\r\n        height: calc(100vh / var(--zoom));\r\n        position: fixed;\r\n        z-index: 100;\r\n        top: 0;\r\n        left: 0;\r\n        background-color: #7575757f;\r\n        overflow-x: hidden;\r\n        overflow-y: hidden;\r\n        transition: height 0.5s;\r\n    }\r\n\r\n");
            __builder.CloseElement();

        }


        [Parameter]
        public RenderFragment? LeftContent { get; set; }
        [Parameter]
        public RenderFragment? RightContent { get; set; } = null;
        public string Id { get; set; } = string.Empty;
        [Parameter]
        public EventCallback<bool> OnResized { get; set; }

        [Parameter]
        public decimal LeftWidthPercent { get; set; } = 50m;
        [Parameter]
        public string ClassRight { get; set; } = string.Empty;
        /// <summary>
        /// True from ExpandRightContent until the next StretchRightContent; decides whether the
        /// backdrop is rendered.
        /// </summary>
        private bool IsExpanded { get; set; } = false;

        /// <summary>
        /// Class string that BuildRenderTree puts on the right panel; the expand and stretch
        /// methods overwrite it.
        /// </summary>
        public string RightContentClass { get; set; } = string.Empty;
    

        private string GetRightContentClass()
        {
            return this.RightContentClass;
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            Id = "lay" + GuidHelper.GetUUID();
            RightContentClass = Id + "lr_right";
        }

        /// <summary>
        /// Ekstenduje desni panel preko celog ekrana
        /// </summary>
        public async Task ExpandRightContent()
        {
            RightContentClass = Id + "lr_right " + Id + "lr_right_expanded";
            IsExpanded = true;
            StateHasChanged();
            // The parent receives true here, after the expanded layout's rerender has been
            // requested; with no handler bound, InvokeAsync does nothing.
            await OnResized.InvokeAsync(IsExpanded);
            await Task.CompletedTask;   
        }

        /// <summary>
        /// rasteze desni panel na osnovu LeftWidthPercent parametra
        /// </summary>
        public async Task StretchRightContent()
        {
            // Dropping the expanded class returns the panel to the lr_right width computed from
            // LeftWidthPercent.
            RightContentClass = Id + "lr_right";
            IsExpanded = false;
            // Unlike ExpandRightContent, the parent is told false before the rerender is
            // requested.
            await OnResized.InvokeAsync(IsExpanded);
            StateHasChanged();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Bound to the backdrop's onclick, so a click outside the expanded panel collapses it.
        /// </summary>
        protected async Task OnBackdropClicked()
        {
            await StretchRightContent();
        }
    }
}
