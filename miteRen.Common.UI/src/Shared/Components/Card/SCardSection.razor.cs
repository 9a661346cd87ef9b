/*
 * A card section that builds its CSS class from a fixed base, an optional border class and a
 * caller class. It also lets keyboard users raise its click callback.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class SCardSection : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public bool SectionBorder { get; set; } = false;

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public EventCallback OnClick { get; set; }

        private string GetBaseClass()
        {
            var classBuilder = new StringBuilder("s-card-section");

            if (SectionBorder)
            {
                classBuilder.Append(" s-card-section-border");
            }

            // A null or empty Class adds nothing, so no trailing space appears. For example,
            // SectionBorder true and Class "x" give "s-card-section s-card-section-border x".
            if (!string.IsNullOrEmpty(Class))
            {
                classBuilder.Append($" {Class}");
            }

            return classBuilder.ToString();
        }

        private Task OnKeyDown(KeyboardEventArgs args)
        {
            // Enter, a space or "Spacebar" raise OnClick, but only when a handler is bound. Other
            // keys, or a card with no handler, return an already completed task.
            var shouldRaiseClick = OnClick.HasDelegate && args.Key is "Enter" or " " or "Spacebar";
            return shouldRaiseClick
                ? OnClick.InvokeAsync()
                : Task.CompletedTask;
        }
    }
}
