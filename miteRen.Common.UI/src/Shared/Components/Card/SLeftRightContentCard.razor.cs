/*
 * Holds the parameters for a two-column card: left and right content, each with its own class and
 * width, plus card and content classes, a section border flag and a click callback. GetStyle
 * builds each column's inline style.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class SLeftRightContentCard : ComponentBase
    {
        [Parameter]
        public RenderFragment? LeftContent { get; set; }

        [Parameter]
        public RenderFragment? RightContent { get; set; }

        [Parameter]
        public bool SectionBorder { get; set; }

        [Parameter]
        public string CardClass { get; set; } = string.Empty;

        [Parameter]
        public string ContentClass { get; set; } = string.Empty;

        [Parameter]
        public string LeftContentClass { get; set; } = string.Empty;

        [Parameter]
        public string RightContentClass { get; set; } = string.Empty;

        [Parameter]
        public string LeftContentWidth { get; set; } = string.Empty;

        [Parameter]
        public string RightContentWidth { get; set; } = string.Empty;

        [Parameter]
        public EventCallback OnClick { get; set; }

        /// <summary>
        /// A blank width lets the column grow with "flex: 1;", and any other width becomes a fixed
        /// basis. The min-width of 0 lets the flex item shrink below its content's intrinsic width.
        /// For example, "40%" with "flex-end" gives "flex: 0 0 40%; justify-content: flex-end;
        /// min-width: 0;".
        /// </summary>
        private string GetStyle(string width, string justifyContent)
        {
            var basis = string.IsNullOrWhiteSpace(width)
                ? "flex: 1;"
                : $"flex: 0 0 {width};";
            return $"{basis} justify-content: {justifyContent}; min-width: 0;";
        }
    }
}
