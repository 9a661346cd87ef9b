/*
 * Holds a report layout definition: page size, margins, paper type, font size, characters per line
 * and the segmented lines for the header and the items. BaseReportHeader.BuildHeader reads
 * HeaderLines and PaperType. Defaults describe 72 mm roll paper.
 */
using miteRen.Common.Enumerations.Report;
using miteRen.Device.Common.Utilities;
using System.Collections.Generic;

namespace miteRen.Device.Common.Reporting;

public class BaseReportModel
{
    public string ReportName { get; set; } = string.Empty;
    public decimal ReportPageHeightInMM { get; set; }
    /// <summary>
    /// With the default of 72, a model that is never configured describes 72 mm wide roll paper.
    /// </summary>
    public decimal ReportWidthInMM { get; set; } = 72M;
    public PaperType PaperType { get; set; } = PaperType.ROLLPAPER;
    public int MarginTopInMM { get; set; }
    public int MarginBottomInMM { get; set; }

    public int MarginLeftInMM { get; set; }

    public int MarginRightInMM { get; set; }
    public int ReportLineCharCount { get; set; }

    public float? ReportFontSizeInPoints { get; set; }
    /// <summary>
    /// BuildHeader sorts these by Row, so the insertion order does not matter.
    /// </summary>
    public List<SegmentedLine> HeaderLines { get; set; } = new List<SegmentedLine>();
    public bool ItemSeperatorLine { get; set; } = true;
    public bool PrintItemCaptions { get; set; } = true;
    public List<SegmentedLine> ItemLines { get; set; } = new List<SegmentedLine>();

    public bool ShowSummary { get; set; }

    /// <summary>
    /// Only sets ReportLineCharCount. Nothing else is recalculated from the new width.
    /// </summary>
    public void UpdateWidth(int Width) => this.ReportLineCharCount = Width;

}
