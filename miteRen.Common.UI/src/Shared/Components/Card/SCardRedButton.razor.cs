/*
 * A card button variant whose base class adds s-card-red-button on top of s-card-button.
 */
using miteRen.Common.UI.Shared.Components.Buttons;

namespace miteRen.Common.UI.Shared.Components.Card
{
    public partial class SCardRedButton : SButtonBase
    {
        public override string GetBaseClass()
        {
            return "s-card-button s-card-red-button";
        }
    }
}
