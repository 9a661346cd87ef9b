/*
 * Toolbar button whose class string appends " s-white-button" to the base classes.
 */
namespace miteRen.Common.UI.Shared.Components.Toolbar;

public class SWhiteToolBarButton : SToolbarButtonBase
{
    public override string GetBaseClass() => base.GetBaseClass() + " s-white-button";
}
