/*
 * Holds the parameters of a card with up to three content slots, each with its own width and CSS
 * class, plus a card class and a click callback. GetStyle turns a slot's width into an inline flex
 * rule.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class SCard : ComponentBase
    {
        [Parameter]
        public RenderFragment? Content1 { get; set; }

        [Parameter]
        public RenderFragment? Content2 { get; set; }

        [Parameter]
        public RenderFragment? Content3 { get; set; }

        [Parameter]
        public string Content1Width { get; set; } = string.Empty;

        [Parameter]
        public string Content2Width { get; set; } = string.Empty;

        [Parameter]
        public string Content3Width { get; set; } = string.Empty;

        [Parameter]
        public string CardClass { get; set; } = string.Empty;

        [Parameter]
        public string Content1Class { get; set; } = string.Empty;

        [Parameter]
        public string Content2Class { get; set; } = string.Empty;

        [Parameter]
        public string Content3Class { get; set; } = string.Empty;

        [Parameter]
        public EventCallback OnClick { get; set; }

        /// <summary>
        /// A blank or whitespace width lets the slot grow to share free space. Any other text is
        /// used verbatim as a fixed basis, so "120px" gives "flex: 0 0 120px;" and the slot neither
        /// grows nor shrinks.
        /// </summary>
        private string GetStyle(string width)
        {
            return string.IsNullOrWhiteSpace(width)
                ? "flex: 1;"
                : $"flex: 0 0 {width};";
        }
    }
}
