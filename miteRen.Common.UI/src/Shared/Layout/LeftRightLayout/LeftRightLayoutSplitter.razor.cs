/*
 * Places left and right content in a two-pane layout and turns the width setting into a number
 * when the split is locked. When locked, the LeftWidth percent string is parsed into LockedWidth
 * at initialization and again whenever a different LeftWidth arrives. Resize events from the
 * Telerik splitter are passed on to the OnResize callback.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Utils = miteRen.Common.Utils;

namespace miteRen.Common.UI.Shared.Layout.LeftRightLayout;
public partial class LeftRightLayoutSplitter : ComponentBase
{
    [Parameter] public EventCallback<string> LeftWidthChanged { get; set; }
    [Parameter] public string LeftWidth { get; set; } = "50%";
    [Parameter] public RenderFragment? LeftContent { get; set; }
    [Parameter] public RenderFragment? RightContent { get; set; }
    [Parameter] public EventCallback<LeftRightSplitterResizeEventArgs> OnResize { get; set; }
    [Parameter] public bool Locked { get; set; }
    [Parameter] public string ClassRight { get; set; } = string.Empty;
    /// <summary>
    /// Percent parsed from LeftWidth, for example "45%" gives 45 and "33,5%" gives 33.5. It is only
    /// updated while Locked.
    /// </summary>
    private decimal LockedWidth { get; set; }
    public string Id { get; set; } = string.Empty;
    private LeftRightLayout? FixedLayout { get; set; }
    private TelerikSplitter? DynamicLayout { get; set; }
    /// <summary>
    /// Copies the pane index and new size from the Telerik event into the component's own resize
    /// args for the parent.
    /// </summary>
    private void OnResizeHandler(SplitterResizeEventArgs args)
    {
        OnResize.InvokeAsync(new LeftRightSplitterResizeEventArgs
        {
            PaneIndex = args.Index,
            LeftSizeInPercent = args.Size
        });
    }
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Generate a unique id for this instance
        Id = "lay" + Utils.GuidHelper.GetUUID();
        // If locked to a percent partial width, convert from "45%" (string) -> decimal.
        if (Locked)
        {
            if (string.IsNullOrEmpty(LeftWidth))
            {
                LeftWidth = "50%";
            }

            // Commas become dots and the percent sign is removed before parsing with the invariant
            // culture, so "45,5%" yields 45.5 on any locale. A non-numeric value makes Convert
            // throw.
            LockedWidth = Convert.ToDecimal(LeftWidth.Replace(',', '.').Replace("%", ""), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Last LeftWidth handled by OnParametersSet. It starts null, so the first pass usually parses
    /// the width again.
    /// </summary>
    private string? _previousLeftWidth;

    protected override void OnParametersSet()
    {
        // React only when the left width changed
        if (_previousLeftWidth != LeftWidth)
        {
            // When unlocked, only the remembered width is updated and LockedWidth keeps its last
            // value.
            if (Locked)
            {
                if (string.IsNullOrEmpty(LeftWidth))
                {
                    LeftWidth = "50%";
                }

                LockedWidth = Convert.ToDecimal(LeftWidth.Replace(',', '.').Replace("%", ""), CultureInfo.InvariantCulture);
            }

            _previousLeftWidth = LeftWidth;
        }
    }
}
