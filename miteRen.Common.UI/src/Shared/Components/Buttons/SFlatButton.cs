/*
 * Button variant whose only change is the s-flat-button base CSS class.
 */
namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SFlatButton : SButtonBase
{
    public override string GetBaseClass()
    {
        return "s-flat-button";
    }
}
