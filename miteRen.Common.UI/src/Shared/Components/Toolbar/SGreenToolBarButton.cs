/*
 * Toolbar button whose class string appends " s-green-button" to the base classes.
 */
namespace miteRen.Common.UI.Shared.Components.Toolbar;

public class SGreenToolBarButton : SToolbarButtonBase
{
    public override string GetBaseClass() => base.GetBaseClass() + " s-green-button";
}
