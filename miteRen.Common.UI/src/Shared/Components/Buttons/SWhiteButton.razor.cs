/*
 * Button variant whose only difference is the base CSS class, which SetupButtonClass places first.
 */
namespace miteRen.Common.UI.Shared.Components.Buttons
{
    public class SWhiteButton : SButtonBase
    {
        public override string GetBaseClass()
        {
            return "s-white-button";
        }
    }
}
