/*
 * A card-styled button that reuses SButtonBase and only supplies its base CSS class.
 */
using miteRen.Common.UI.Shared.Components.Buttons;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class SCardButton : SButtonBase
    {
        public override string GetBaseClass()
        {
            return "s-card-button";
        }
    }
}
