/*
 * Holds the parameters of a card list: its child content and an extra CSS class, which defaults to
 * empty.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class SCardList : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;
    }
}
