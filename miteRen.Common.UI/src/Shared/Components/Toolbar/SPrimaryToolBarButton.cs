/*
 * Toolbar button whose class string appends " s-primary-button" to the base classes.
 */
namespace miteRen.Common.UI.Shared.Components.Toolbar;

public class SPrimaryToolBarButton : SToolbarButtonBase
{
    public override string GetBaseClass() => base.GetBaseClass() + " s-primary-button";
}
