/*
 * Holds receipt printer settings: line width in characters, margins in millimetres, feature
 * switches, a drawer printer type id, the paper type and a timeout with its bounds.
 */
using miteRen.Common.Enumerations.Report;

namespace miteRen.Device.Common.Model;

public class PosHardwarePrinterSettings
{
    /// <summary>
    /// TimeoutInMilliseconds starts at 3000, inside the 1000 to 30000 range set by the two bounds.
    /// </summary>
    public const int DefaultTimeoutInMilliseconds = 3000;
    public const int MinTimeoutInMilliseconds = 1000;
    public const int MaxTimeoutInMilliseconds = 30000;

    public int LineCharCount { get; set; } = 48;
    public int LinesBeforeCut { get; set; }
    public int MarginTopInMM { get; set; }
    public int MarginBottomInMM { get; set; }
    public int MarginLeftInMM { get; set; }
    public int MarginRightInMM { get; set; }
    public bool HasQRSupport { get; set; } = true;
    public bool HasLFSupport { get; set; } = true;
    public bool DiacriticSupport { get; set; } = true;
    public bool CashDrawerSupport { get; set; } = true;
    public int TimeoutInMilliseconds { get; set; } = DefaultTimeoutInMilliseconds;
    public string PrinterTypeIdDrawer { get; set; } = string.Empty;
    public decimal PrintAreaWidthInMM { get; set; } = 72;

    public PaperType PrintType { get; set; } = PaperType.ROLLPAPER;
    /// <summary>
    /// Upper bound for LinesBeforeCut, which starts at 0.
    /// </summary>
    public const int MaxLinesBeforeCut = 255;
}
