/*
 * Button variant whose only change is the s-green-button base CSS class.
 */
namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SGreenButton : SButtonBase
{
    public override string GetBaseClass()
    {
        return "s-green-button";
    }
}
