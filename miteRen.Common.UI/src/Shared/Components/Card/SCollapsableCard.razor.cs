/*
 * A card, derived from BaseCard, with up to three header slots, a collapsible body and an optional
 * footer. IsCollapsed is its only state. It is set once from StartCollapsed at initialization,
 * forced to false whenever parameters arrive with Collapsible off, and flipped by Toggle. That
 * state picks the arrow icon and decides whether the body class carries is-collapsed.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class SCollapsableCard : BaseCard
    {
        private bool IsCollapsed;

        [Parameter]
        public RenderFragment? HeaderContent1 { get; set; }

        [Parameter]
        public RenderFragment? HeaderContent2 { get; set; }

        [Parameter]
        public RenderFragment? HeaderContent3 { get; set; }

        [Parameter]
        public RenderFragment? CollapsibleContent { get; set; }

        [Parameter]
        public RenderFragment? FooterContent { get; set; }

        [Parameter]
        public string HeaderContent1Width { get; set; } = string.Empty;

        [Parameter]
        public string HeaderContent2Width { get; set; } = string.Empty;

        [Parameter]
        public string HeaderContent3Width { get; set; } = string.Empty;

        [Parameter]
        public string HeaderContent1Class { get; set; } = string.Empty;

        [Parameter]
        public string HeaderContent2Class { get; set; } = string.Empty;

        [Parameter]
        public string HeaderContent3Class { get; set; } = string.Empty;

        [Parameter]
        public bool Collapsible { get; set; } = true;

        [Parameter]
        public bool StartCollapsed { get; set; }

        [Parameter]
        public bool ShowFooter { get; set; } = true;

        protected override void OnInitialized()
        {
            // StartCollapsed is read only here, so changing it after initialization has no effect.
            // A card that is not collapsible never starts collapsed.
            IsCollapsed = Collapsible && StartCollapsed;
        }

        protected override void OnParametersSet()
        {
            // Turning Collapsible off later expands the card, so its body cannot stay collapsed
            // once toggling is disabled.
            if (!Collapsible)
            {
                IsCollapsed = false;
            }
        }

        /// <summary>
        /// Shows the down arrow while collapsed and the up arrow while expanded. Both paths point
        /// into the library's static content folder.
        /// </summary>
        private string CurrentIcon => IsCollapsed
            ? "/_content/miteRen.Common.UI/ico/down.svg"
            : "/_content/miteRen.Common.UI/ico/up.svg";

        /// <summary>
        /// Uses the same width rule as SCard: a blank width gives "flex: 1;", and anything else
        /// becomes a fixed flex basis.
        /// </summary>
        private string GetStyle(string width)
        {
            return string.IsNullOrWhiteSpace(width)
                ? "flex: 1;"
                : $"flex: 0 0 {width};";
        }

        private string GetCollapsibleClass()
        {
            return Collapsible && IsCollapsed
                ? "s-card-collapsable-content is-collapsed"
                : "s-card-collapsable-content";
        }

        private void Toggle()
        {
            // Toggles are ignored when the card is not collapsible, so the state of a fixed card
            // never changes.
            if (!Collapsible)
            {
                return;
            }

            IsCollapsed = !IsCollapsed;
        }
    }
}
