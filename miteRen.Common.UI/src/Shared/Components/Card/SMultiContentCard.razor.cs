using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Card
{
    /// <summary>
    /// Card with up to three stacked sections: header, body and footer; each is rendered only when
    /// set.
    /// </summary>
    public partial class SMultiContentCard : ComponentBase
    {
        [Parameter]
        public RenderFragment? HeaderContent { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public RenderFragment? FooterContent { get; set; }

        [Parameter]
        public string HeaderContentClass { get; set; } = string.Empty;

        /// <summary>
        /// Draws the line under the header section.
        /// </summary>
        [Parameter]
        public bool HeaderContentBorder { get; set; } = true;

        [Parameter]
        public string CardClass { get; set; } = string.Empty;

        [Parameter]
        public EventCallback OnClick { get; set; }
    }
}
