/*
 * Code-behind for a top/bottom layout component whose parameters carry the two content fragments,
 * their CSS classes and heights; it gives each instance an id starting with "lay" once, at
 * initialization.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Layout;

public partial class TopBottomLayout : ComponentBase
{
    [Parameter]
    public RenderFragment TopContent { get; set; }
    [Parameter]
    public RenderFragment BottomContent { get; set; }
    [Parameter]
    public string Class { get; set; } = string.Empty;
    [Parameter]
    public string TopClass { get; set; } = string.Empty;
    [Parameter]
    public string BottomClass { get; set; } = string.Empty;
    [Parameter]
    public int TopBottomPercent { get; set; } = 50;
    [Parameter]
    public string TopHeight { get; set; } = "50%";
    [Parameter]
    public string BottomHeight { get; set; } = "50%";
    [Parameter]
    public bool UseCustomUnits { get; set; } = false;

    public string Id { get; set; } = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        // Assigned only here, before the base call, so the id stays fixed across re-renders and
        // parameter updates.
        Id = "lay" + miteRen.Common.Utils.GuidHelper.GetUUID();
        await base.OnInitializedAsync();
    }

}
