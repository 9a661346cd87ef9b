/*
 * Renders a two-panel row layout for use inside a dialog: a flex container holding optional left
 * and right panels, followed by a style block whose selectors carry the instance Id as a prefix.
 * OnInitializedAsync sets Id and the right panel class before the first render. BuildRenderTree
 * then reads those two values along with LeftWidthPercent to size both panels within the dialog's
 * own height and width.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Utils;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Layout
{
    // Ovo je verzija za dialog
    public class DialogLeftRightLayout : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", Id + "lr_container_dialog");

            // A null fragment leaves out the whole panel div, so a lone panel keeps its own
            // percentage width instead of filling the row.
            if ((LeftContent != null))
            {
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", Id + "lr_left_dialog");
                __builder.AddContent(4, LeftContent);
                __builder.CloseElement();
            }

            if ((RightContent != null))
            {
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "class", this.GetRightContentClass());
                __builder.AddContent(7, RightContent);
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\r\n\r\n\r\n");
            __builder.OpenElement(9, "style");
            __builder.AddMarkupContent(10, "\r\n\r\n    .");
            __builder.AddContent(11, Id);
            __builder.AddMarkupContent(12, "lr_container_dialog {\r\n        display: flex; /* displays flex-items (children) inline */\r\n        flex-direction: row; /* stacks them horizontaly */\r\n        height: inherit;        /*Inherit will limit us to dialog size*/\r\n        width: inherit;\r\n    }\r\n\r\n    .");
            __builder.AddContent(13, Id);
            __builder.AddMarkupContent(14, "lr_left_dialog {\r\n        width: ");
            // With LeftWidthPercent 30 the left rule gets width 30% and the right rule below gets
            // calc(70%); the value is not clamped, so the two widths add to 100 percent of the
            // container.
            __builder.AddContent(15, $"{LeftWidthPercent}%");
            __builder.AddMarkupContent(16, ";\r\n       \r\n    }\r\n\r\n    .");
            __builder.AddContent(17, Id);
            __builder.AddMarkupContent(18, "lr_right_dialog {\r\n        width: calc(");
            __builder.AddContent(19, $"{100 - LeftWidthPercent}%");
            __builder.AddMarkupContent(20, ");\r\n    }\r\n");
            __builder.CloseElement();

        }


        [Parameter]
        public RenderFragment? LeftContent { get; set; }
        [Parameter]
        public RenderFragment? RightContent { get; set; } = null;
        /// <summary>
        /// Prefix for every class name and style selector of this instance; empty until
        /// OnInitializedAsync assigns it.
        /// </summary>
        public string Id { get; set; } = string.Empty;
        [Parameter]
        public EventCallback<bool> OnResized { get; set; }

        [Parameter]
        public int LeftWidthPercent { get; set; } = 50;

        public string RightContentClass { get; set; } = string.Empty;


        private string GetRightContentClass()
        {
            return this.RightContentClass;
        }


        protected override Task OnInitializedAsync()
        {
            Id = "lay" + GuidHelper.GetUUID() + "_dialog";
            // The right panel class is stored rather than built during rendering, and
            // BuildRenderTree reads it through GetRightContentClass.
            RightContentClass = Id + "lr_right_dialog";
            return base.OnInitializedAsync();
        }
    }
}
