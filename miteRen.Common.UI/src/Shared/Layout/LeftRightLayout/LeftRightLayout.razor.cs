/*
 * Code-behind for a left/right split layout whose right pane can be expanded and restored.
 * OnInitialized gives each instance its own Id and a base right-pane class built from it.
 * ExpandRightContent and StretchRightContent swap that class, toggle IsExpanded, request a render
 * and report the new state through OnResized. A backdrop click restores the base class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Layout.LeftRightLayout
{
    public partial class LeftRightLayout : ComponentBase
    {
        public string Id { get; set; } = string.Empty;
        [Parameter]
        public RenderFragment LeftContent { get; set; }
        [Parameter]
        public RenderFragment RightContent { get; set; }
        [Parameter]
        public decimal LeftWidthPercent { get; set; } = 50;
        [Parameter]
        public string ClassRight { get; set; } = string.Empty;

        public string RightContentClass { get; set; } = string.Empty;

        private bool IsExpanded { get; set; }

        [Parameter]
        public EventCallback<bool> OnResized { get; set; }

        private string GetRightContentClass()
        {
            return RightContentClass;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            Id = "lay" + miteRen.Common.Utils.GuidHelper.GetUUID();
            RightContentClass = Id + "lr_right";
        }

        public async Task ExpandRightContent()
        {
            // The expanded class is added next to the base class rather than replacing it.
            RightContentClass = Id + "lr_right " + Id + "lr_right_expanded";
            IsExpanded = true;
            // Here the render is requested before OnResized receives true, while
            // StretchRightContent notifies first and renders afterwards.
            await InvokeAsync(StateHasChanged);
            await OnResized.InvokeAsync(IsExpanded);
        }
        public async Task StretchRightContent()
        {
            RightContentClass = Id + "lr_right";
            IsExpanded = false;
            await OnResized.InvokeAsync(IsExpanded);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Collapses an expanded pane by reusing StretchRightContent, so OnResized also fires with
        /// false.
        /// </summary>
        protected Task OnBackdropClicked()
        {
            return StretchRightContent();
        }
    }
}
