using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;

namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// Ties the SToolbarItem it sits in to a PosActionId; renders nothing.
/// </summary>
public class ActionDefinition : ComponentBase
{
    [CascadingParameter] public SToolbarItem? Item { get; set; }
    [Parameter] public PosActionId ActionId { get; set; }

    protected override void OnParametersSet()
    {
        if (Item != null)
        {
            Item.ActionId = ActionId;
        }
    }
}
