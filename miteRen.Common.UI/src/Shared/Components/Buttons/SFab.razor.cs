/*
 * Floating action button whose ButtonType, click callback and content are all supplied by the
 * parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Enumerations;

namespace miteRen.Common.UI.Shared.Components.Buttons;

public partial class SFab : ComponentBase
{
    // Properties
    [Parameter]
    public ButtonType ButtonType { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }
}
