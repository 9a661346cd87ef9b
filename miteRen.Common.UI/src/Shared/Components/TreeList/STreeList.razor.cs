/*
 * A Telerik tree list that replaces the empty-data template with the localized no-data text in
 * bold and exposes a public way to reload its data.
 */
using miteRen.Common;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.TreeList;

public class STreeList<TItem> : TelerikTreeList<TItem>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        base.BuildRenderTree(__builder);
    }

    [Inject]
    private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer Loc { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Assigned after base initialization, so it replaces any NoDataTemplate given at first
        // render.
        NoDataTemplate = AddContent();
    }

    private RenderFragment AddContent()
    {
        return builder =>
        {
            builder.AddContent(1, new MarkupString("<strong>" + Loc.GetCommonTextNoData() + "</strong>"));
        };
    }

    public void ReloadData()
    {
        // Rebind makes the Telerik tree list fetch and redraw its data.
        Rebind();
    }
}
