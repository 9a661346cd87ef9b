/*
 * A plain component that only carries a ChildContent fragment for its markup to render.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Layout.MultiRowLayout
{
    public partial class Row : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

    }
}
