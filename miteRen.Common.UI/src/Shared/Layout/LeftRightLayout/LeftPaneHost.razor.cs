/*
 * Wraps a content fragment and exposes ForceRender, so a parent can re-render just this pane on
 * the renderer's dispatcher.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Layout.LeftRightLayout
{
    public partial class LeftPaneHost : ComponentBase
    {
        [Parameter]
        public RenderFragment Content { get; set; }

        public Task ForceRender()
        {
            return InvokeAsync(StateHasChanged);
        }
    }
}
