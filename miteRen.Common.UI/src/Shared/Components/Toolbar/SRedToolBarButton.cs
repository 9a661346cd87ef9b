/*
 * Toolbar button whose class string appends " s-red-button" to the base classes.
 */
namespace miteRen.Common.UI.Shared.Components.Toolbar;

public class SRedToolBarButton : SToolbarButtonBase
{
    public override string GetBaseClass() => base.GetBaseClass() + " s-red-button";
}
