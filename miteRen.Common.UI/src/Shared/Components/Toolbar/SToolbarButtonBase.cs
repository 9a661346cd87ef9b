using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Components.Buttons;

namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// A button placed in an SToolbar; Overflow tells whether it may move into the overflow menu.
/// </summary>
public class SToolbarButtonBase : SButtonBase
{
    public enum SToolBarItemOverflow
    {
        Auto,
        Never,
        Overflow
    }

    [Parameter] public SToolBarItemOverflow Overflow { get; set; } = SToolBarItemOverflow.Auto;

    public override string GetBaseClass() => Overflow == SToolBarItemOverflow.Overflow ? "s-toolbar-button s-toolbar-overflow" : "s-toolbar-button";
}
