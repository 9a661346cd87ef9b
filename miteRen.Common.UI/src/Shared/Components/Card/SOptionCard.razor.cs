using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Model.Card;

namespace miteRen.Common.UI.Shared.Components.Card
{
    /// <summary>
    /// Card listing the options of its model, one clickable row each, separated by lines.
    /// </summary>
    public partial class SOptionCard : ComponentBase
    {
        [Parameter]
        public SOptionCardModel Model { get; set; } = new SOptionCardModel();
    }
}
