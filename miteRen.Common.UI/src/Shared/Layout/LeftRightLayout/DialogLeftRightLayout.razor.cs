/*
 * Code-behind for a two-pane dialog layout that takes left and right fragments, a left width
 * percentage, padding and a resize callback. OnInitialized builds a per-instance Id from a new
 * UUID and derives the right pane's class from it, so the markup can scope its styles to this one
 * instance.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Layout.LeftRightLayout
{
    public partial class DialogLeftRightLayout : ComponentBase
    {
        public string Id { get; set; } = string.Empty;
        [Parameter]
        public RenderFragment LeftContent { get; set; }
        [Parameter]
        public RenderFragment RightContent { get; set; }
        [Parameter]
        public int LeftWidthPercent { get; set; } = 50;
        [Parameter]
        public string LeftRightPadding { get; set; } = "40px";
        public string RightContentClass { get; set; } = string.Empty;
        [Parameter]
        public EventCallback<bool> OnResized { get; set; }

        private string GetRightContentClass()
        {
            return RightContentClass;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Id must be set before RightContentClass, because the class name is built from it.
            Id = "lay" + miteRen.Common.Utils.GuidHelper.GetUUID() + "_dialog";
            RightContentClass = Id + "lr_right_dialog";
        }
    }
}
