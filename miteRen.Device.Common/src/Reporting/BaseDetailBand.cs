/*
 * A DevExpress report detail band preset with its parent, name, font and padding, and kept
 * together on one page with its detail reports.
 */
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;


namespace miteRen.Device.Common.Reporting;

public class BaseDetailBand : DetailBand
{
    public BaseDetailBand(XRControl parent, string name, DXFont font, PaddingInfo padding)
    {
        Parent = parent;
        // 254 dpi makes all sizes on this band tenths of a millimetre.
        Dpi = 254;
        HeightF = 0;
        Name = name;
        Visible = true;
        Font = font;
        Padding = padding;
        KeepTogether = true;
        KeepTogetherWithDetailReports = true;
    }
}
