/*
 * Declares the parameters a card takes: child content, a click callback and an extra CSS class
 * that defaults to empty. SCollapsableCard derives from it and inherits all three.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class BaseCard : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public EventCallback OnClick { get; set; }

        [Parameter]
        public string CardClass { get; set; } = string.Empty;
    }
}
