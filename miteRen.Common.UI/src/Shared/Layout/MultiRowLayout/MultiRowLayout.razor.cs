/*
 * Code-behind for a layout that renders a Rows fragment and passes its class, top and bottom
 * class, percentage and height parameters to the markup. The only state it computes is a
 * per-instance Id, built in OnInitialized from a new UUID so that markup can scope its styles to
 * this instance.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Layout.MultiRowLayout
{
    public partial class MultiRowLayout : ComponentBase
    {

        [Parameter]
        public RenderFragment Rows { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;
        [Parameter]
        public string TopClass { get; set; } = string.Empty;
        [Parameter]
        public string BottomClass { get; set; } = string.Empty;

        [Parameter]
        public int TopBottomPercent { get; set; } = 50;
        [Parameter]
        public string TopHeight { get; set; } = "50%";
        [Parameter]
        public string BottomHeight { get; set; } = "50%";

        public string Id { get; set; } = string.Empty;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            Id = "lay" + miteRen.Common.Utils.GuidHelper.GetUUID();
        }
    }
}
