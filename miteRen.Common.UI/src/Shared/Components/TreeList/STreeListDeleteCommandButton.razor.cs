/*
 * Parameters for a tree-list delete command button: whether it shows in edit mode, its title and
 * content, and a click callback that receives Telerik's command arguments.
 */
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.TreeList;

public partial class STreeListDeleteCommandButton : ComponentBase
{
    [Parameter] public bool ShowInEdit { get; set; }

    [Parameter] public string Title { get; set; }

    [Parameter] public EventCallback<TreeListCommandEventArgs> OnClick { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }
}
