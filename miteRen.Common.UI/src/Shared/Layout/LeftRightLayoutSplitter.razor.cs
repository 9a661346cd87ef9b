/*
 * Code-behind for a left/right splitter component: at initialization it gives the instance an id
 * starting with "lay" and, when locked, turns the CSS LeftWidth into the number LockedWidth; it
 * passes the Telerik splitter's resize event on to OnResize in its own argument type.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Utils;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.Blazor;
using miteRen.Common.Localization;

namespace miteRen.Common.UI.Shared.Layout;

public partial class LeftRightLayoutSplitter
{
    public string Id { get; set; } = string.Empty;

    [Parameter]
    public string LeftWidth { get; set; } = "50%";
    [Parameter]
    public EventCallback<string> LeftWidthChanged { get; set; }
    [Parameter]
    public RenderFragment LeftContent { get; set; }
    [Parameter]
    public RenderFragment RightContent { get; set; }
    [Parameter]
    public string ClassRight { get; set; } = string.Empty;
    [Parameter]
    public bool Locked { get; set; } = false;
    /// <summary>
    /// Stays 0 unless Locked is true at initialization; a LeftWidth of "40%" makes it 40.
    /// </summary>
    private decimal LockedWidth { get; set; } = 0;

    [Parameter]
    public EventCallback<LeftRightSplitterResizeEventArgs> OnResize { get; set; }

    private void OnResizeHandler(SplitterResizeEventArgs args)
    {
        // Copies the pane index and size from the Telerik event unchanged into the component's own
        // event arguments.
        OnResize.InvokeAsync(new LeftRightSplitterResizeEventArgs()
        {
            PaneIndex = args.Index,
            LeftSizeInPercent = args.Size,
        });
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        Id = "lay" + GuidHelper.GetUUID();
        // Locked and LeftWidth are read only here, so later parameter changes do not update
        // LockedWidth.
        if (Locked)
        {
            if (string.IsNullOrEmpty(LeftWidth))
                LeftWidth = "50%";
            // LeftWidth arrives as CSS such as "40%" or "33.5%"; any comma becomes a dot and the
            // percent sign is dropped before parsing. That parse uses the invariant culture, so
            // the current culture does not matter.
            LockedWidth = Convert.ToDecimal(LeftWidth.Replace(',', '.').Replace("%", ""), CultureInfo.InvariantCulture);

        }
    }




}
