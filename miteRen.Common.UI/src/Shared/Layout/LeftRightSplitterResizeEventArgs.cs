/*
 * Holds a pane index and the left size as percentage text.
 */
namespace miteRen.Common.UI.Shared.Layout;

public class LeftRightSplitterResizeEventArgs
{
    public string LeftSizeInPercent { get; set; } = string.Empty;

    public int PaneIndex { get; set; }
}
