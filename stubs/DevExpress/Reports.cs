// Stand-in for DevExpress.XtraReports.UI: a report is bands holding positioned controls whose text
// comes from literals or criteria expressions evaluated per data row. ExportToPdfAsync lays the
// bands out top to bottom (detail bands once per row) and draws the labels with PDFsharp;
// Print(printerName) stands in for the spooler by writing that PDF into the print folder.
// Not the vendor's code; written from the callers.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraPrinting.Drawing;

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; } = "";
        public object? Value { get; set; }
        public Type Type { get; set; } = typeof(string);
        public bool Visible { get; set; } = true;
        public string Description { get; set; } = "";
    }
}

namespace DevExpress.XtraReports
{
    public interface IReport { }
    public enum ScriptLanguage { CSharp, VisualBasic, JScript }
}

namespace DevExpress.XtraReports.UI
{
    public enum ValueSuppressType { Leave, Suppress, SuppressAndShrink, MergeByValue, MergeByTag }
    public enum PageBreak { None, BeforeBand, AfterBand, BeforeBandExceptFirstEntry, AfterBandExceptLastEntry }
    public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter, Pixels }
    public enum LineDirection { Horizontal, Vertical, Slant, BackSlant }
    public enum PageInfo { None, Number, NumberOfTotal, RomNumber, DateTime, UserName, Total }
    public enum GroupUnion { None, WholePage, WithFirstDetail }
    [Flags] public enum VerticalAnchorStyles { None = 0, Top = 1, Bottom = 2, Both = 3 }

    public class StylePriority
    {
        public bool UsePadding { get; set; } = true;
        public bool UseFont { get; set; } = true;
        public bool UseTextAlignment { get; set; } = true;
        public bool UseBorders { get; set; } = true;
    }

    public class ExpressionBinding
    {
        public ExpressionBinding(string propertyName, string expression) : this("BeforePrint", propertyName, expression) { }
        public ExpressionBinding(string eventName, string propertyName, string expression) { EventName = eventName; PropertyName = propertyName; Expression = expression; }
        public string EventName { get; set; }
        public string PropertyName { get; set; }
        public string Expression { get; set; }
    }

    /// <summary>Adding a control moves it here from wherever it was, as setting its Parent does.</summary>
    public class XRControlCollection : List<XRControl>
    {
        private readonly XRControl _owner;
        public XRControlCollection(XRControl owner) { _owner = owner; }
        public new void Add(XRControl control) { control.Reparent(_owner); if (!Contains(control)) base.Add(control); }
        public void AddRange(XRControl[] controls) { foreach (var c in controls) Add(c); }
    }

    public class XRControl
    {
        private DXFont? _font;
        private XRControl? _parent;
        public XRControl() { Controls = new XRControlCollection(this); }

        public string Name { get; set; } = "";

        /// <summary>Setting the parent puts the control into the parent's Controls (a band into its Bands, a sub-band into its SubBands).</summary>
        public XRControl? Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                if (value == null) { Reparent(null); return; }
                if (this is Band band && value is XtraReport r) r.Bands.Add(band);
                else if (this is Band b2 && value is DetailReportBand d) d.Bands.Add(b2);
                else if (this is SubBand sub && value is Band owner) owner.SubBands.Add(sub);
                else value.Controls.Add(this);
            }
        }

        internal void Reparent(XRControl? owner)
        {
            if (_parent == owner) return;
            if (_parent != null)
            {
                _parent.Controls.Remove(this);
                if (this is Band band)
                {
                    (_parent as XtraReport)?.Bands.Remove(band);
                    (_parent as DetailReportBand)?.Bands.Remove(band);
                    (_parent as Band)?.SubBands.Remove(band);
                }
            }
            _parent = owner;
        }
        public XRControlCollection Controls { get; }
        public List<ExpressionBinding> ExpressionBindings { get; } = [];
        public string Text { get; set; } = "";
        public float Dpi { get; set; } = 254F;
        public bool Visible { get; set; } = true;
        public float LeftF { get; set; }
        public float TopF { get; set; }
        public float WidthF { get; set; }
        public float HeightF { get; set; }
        public PointF LocationF { get => new(LeftF, TopF); set { LeftF = value.X; TopF = value.Y; } }
        public DevExpress.Utils.PointFloat LocationFloat { get => new(LeftF, TopF); set { LeftF = value.X; TopF = value.Y; } }
        public SizeF SizeF { get => new(WidthF, HeightF); set { WidthF = value.Width; HeightF = value.Height; } }
        public RectangleF BoundsF { get => new(LeftF, TopF, WidthF, HeightF); set { LeftF = value.X; TopF = value.Y; WidthF = value.Width; HeightF = value.Height; } }
        public DXFont Font { get => _font ?? Parent?.Font ?? new DXFont("Roboto Mono", 8f); set => _font = value; }
        public PaddingInfo Padding { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.TopLeft;
        public BorderSide Borders { get; set; }
        public float BorderWidth { get; set; }
        public Color BorderColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.Transparent;
        public Color ForeColor { get; set; } = Color.Black;
        public bool CanGrow { get; set; } = true;
        public bool CanShrink { get; set; }
        public bool WordWrap { get; set; } = true;
        public bool Multiline { get; set; }
        public bool KeepTogether { get; set; }
        public string TextFormatString { get; set; } = "";
        public object? Tag { get; set; }
        public ValueSuppressType ProcessDuplicatesMode { get; set; }
        public ValueSuppressType ProcessNullValues { get; set; }
        public VerticalAnchorStyles AnchorVertical { get; set; }
        public StylePriority StylePriority { get; } = new();
        public RectangleF Bounds => BoundsF;

        public float RightF => LeftF + WidthF;
        public float BottomF => TopF + HeightF;
        public XtraReport? RootReport { get { var c = this; while (c.Parent != null) c = c.Parent; return c as XtraReport; } }
        public Band? Band { get { var c = Parent; while (c != null && c is not UI.Band) c = c.Parent; return c as UI.Band; } }
    }

    public class XRLabel : XRControl
    {
        public bool AutoWidth { get; set; }
    }

    public class XRRichText : XRLabel
    {
        public string Html { get; set; } = "";
        public string Rtf { get; set; } = "";
    }

    public class XRPanel : XRControl { }

    public class XRLine : XRControl
    {
        public LineDirection LineDirection { get; set; }
        public DXDashStyle LineStyle { get; set; }
        public float LineWidth { get; set; } = 1;
    }

    public class XRPictureBox : XRControl
    {
        public ImageSource? ImageSource { get; set; }
        public ImageSizeMode Sizing { get; set; }
        public ImageAlignment ImageAlignment { get; set; }
    }

    public class XRBarCode : XRControl
    {
        public BarCodeGeneratorBase? Symbology { get; set; }
        public bool ShowText { get; set; } = true;
        public bool AutoModule { get; set; }
        public float Module { get; set; } = 2;
        public TextAlignment Alignment { get; set; }
    }

    public class XRPageInfo : XRLabel
    {
        public PageInfo PageInfo { get; set; }
        public string Format { get; set; } = "";
    }

    public class BandCollection : List<Band>
    {
        private readonly XRControl _owner;
        public BandCollection(XRControl owner) { _owner = owner; }
        public new void Add(Band band) { band.Reparent(_owner); if (!Contains(band)) base.Add(band); }
        public void AddRange(Band[] bands) { foreach (var b in bands) Add(b); }
    }

    public abstract class Band : XRControl
    {
        protected Band() { SubBands = new BandCollection(this); }
        public BandCollection SubBands { get; }
        public PageBreak PageBreak { get; set; }
        public bool KeepTogetherWithDetailReports { get; set; }
        public int Level { get; set; }
    }

    public class DetailBand : Band
    {
        public bool KeepTogetherWithDetailReports2 { get; set; }
    }
    public class ReportHeaderBand : Band { }
    public class ReportFooterBand : Band
    {
        public bool PrintAtBottom { get; set; }
    }
    public class PageFooterBand : Band { }
    public class SubBand : Band { }
    public class GroupHeaderBand : Band
    {
        public GroupUnion GroupUnion { get; set; }
        public bool RepeatEveryPage { get; set; }
    }
    public class GroupFooterBand : Band
    {
        public bool PrintAtBottom { get; set; }
    }

    public class DetailReportBand : Band
    {
        public DetailReportBand() { Bands = new BandCollection(this); }
        public BandCollection Bands { get; }
        public object? DataSource { get; set; }
        public string DataMember { get; set; } = "";
        public string FilterString { get; set; } = "";
    }

    public class XtraReport : XRControl, IDisposable
    {
        public XtraReport() { Bands = new BandCollection(this); Font = new DXFont("Roboto Mono", 9.75f); }
        public BandCollection Bands { get; }
        public object? DataSource { get; set; }
        public string DataMember { get; set; } = "";
        public DXPaperKind PaperKind { get; set; } = DXPaperKind.A4;
        public bool RollPaper { get; set; }
        public ReportUnit ReportUnit { get; set; } = ReportUnit.HundredthsOfAnInch;
        public bool Landscape { get; set; }
        private int _pageWidth, _pageHeight;
        /// <summary>As set; not set, the paper kind's width in the report's unit (landscape swaps the sides). Roll and custom paper answer only what was set.</summary>
        public int PageWidth { get => _pageWidth > 0 || RollPaper || PaperKind == DXPaperKind.Custom ? _pageWidth : PaperSize.Width; set => _pageWidth = value; }
        /// <summary>As set; not set, the paper kind's height in the report's unit, like PageWidth.</summary>
        public int PageHeight { get => _pageHeight > 0 || RollPaper || PaperKind == DXPaperKind.Custom ? _pageHeight : PaperSize.Height; set => _pageHeight = value; }
        public DXMargins Margins { get; set; } = new(100, 100, 100, 100);
        public List<Parameters.Parameter> Parameters { get; } = [];
        public bool RequestParameters { get; set; }
        public DevExpress.XtraReports.ScriptLanguage ScriptLanguage { get; set; }
        public VerticalContentSplitting VerticalContentSplitting { get; set; }
        public HorizontalContentSplitting HorizontalContentSplitting { get; set; }
        public string DisplayName { get; set; } = "";

        public List<DevExpress.XtraPrinting.Drawing.Watermark> Watermarks { get; } = [];
        public DevExpress.XtraPrinting.PrintingSystem PrintingSystem { get; } = new();

        /// <summary>Lays the report out into PrintingSystem.Pages, replacing any earlier pages.</summary>
        public void CreateDocument()
        {
            PrintingSystem.Pages.Clear();
            PrintingSystem.Pages.AddRange(ReportPdfWriter.Paginate(this));
        }

        public Task CreateDocumentAsync(CancellationToken cancellationToken = default) { CreateDocument(); return Task.CompletedTask; }

        public Task ExportToPdfAsync(Stream stream) { ReportPdfWriter.Write(this, stream); return Task.CompletedTask; }
        public void ExportToPdf(Stream stream) => ReportPdfWriter.Write(this, stream);
        public void ExportToPdf(string path) { using var fs = File.Create(path); ReportPdfWriter.Write(this, fs); }

        /// <summary>Spooler stand-in: the laid-out PDF goes to PRINT_SPOOL_DIR (or the temp folder), one file per job.</summary>
        public void Print(string printerName = "")
        {
            var dir = Environment.GetEnvironmentVariable("PRINT_SPOOL_DIR") ?? Path.Combine(Path.GetTempPath(), "print-spool");
            var safe = string.Concat((string.IsNullOrEmpty(printerName) ? "default" : printerName).Select(c => char.IsLetterOrDigit(c) ? c : '_'));
            Directory.CreateDirectory(dir);
            ExportToPdf(Path.Combine(dir, $"{safe}-{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.pdf"));
        }

        public Task PrintAsync(string printerName = "") { Print(printerName); return Task.CompletedTask; }

        public void Dispose() { }

        internal float UnitsPerInch => ReportUnit switch { ReportUnit.TenthsOfAMillimeter => 254f, ReportUnit.Pixels => 96f, _ => 100f };

        /// <summary>The paper kind's portrait width and height in millimetres.</summary>
        internal (double W, double H) PaperMillimeters => PaperKind switch { DXPaperKind.Letter => (215.9, 279.4), DXPaperKind.A5 => (148.0, 210.0), _ => (210.0, 297.0) };

        /// <summary>The paper kind's width and height in the report's unit, as the page lies.</summary>
        private (int Width, int Height) PaperSize
        {
            get
            {
                int Units(double millimeters) => (int)Math.Round(millimeters / 25.4 * UnitsPerInch);
                var (w, h) = PaperMillimeters;
                return Landscape ? (Units(h), Units(w)) : (Units(w), Units(h));
            }
        }
    }

    /// <summary>One drawn item in report units, relative to the page's printable area.</summary>
    internal record LaidItem(float X, float Y, float W, float H, string Text, DXFont Font, TextAlignment Align, XRControl Control, byte[]? Image);

    /// <summary>
    /// Lays the report out: report header, detail (once per data row, with its detail reports for the
    /// rows of their DataMember), group footers, report footer, page footer. Each expression binding
    /// for Text is evaluated against the current row; in a footer, aggregates run over the footer's rows.
    /// </summary>
    internal sealed class ReportLayout
    {
        public List<LaidItem> Items { get; } = [];
        private float _y, _perInch;
        private List<object?>? _group;

        public static ReportLayout Build(XtraReport report)
        {
            var layout = new ReportLayout { _perInch = report.UnitsPerInch };
            var rows = Rows(Navigate(report.DataSource, report.DataMember));
            if (rows.Count == 0) rows.Add(null);
            foreach (var b in report.Bands.OfType<ReportHeaderBand>()) layout.Band(b, rows[0], "");
            foreach (var row in rows)
            {
                foreach (var b in report.Bands.OfType<DetailBand>()) layout.Band(b, row, "");
                foreach (var d in report.Bands.OfType<DetailReportBand>().OrderBy(d => d.Level)) layout.Detail(d, row, report.DataMember ?? "");
            }
            foreach (var b in report.Bands.OfType<GroupHeaderBand>()) layout.Band(b, rows[0], "");
            foreach (var b in report.Bands.OfType<GroupFooterBand>()) layout.Footer(b, rows, "");
            foreach (var b in report.Bands.OfType<ReportFooterBand>()) layout.Footer(b, rows, "");
            foreach (var b in report.Bands.OfType<PageFooterBand>()) layout.Band(b, rows[^1], "");
            return layout;
        }

        private void Detail(DetailReportBand d, object? parentRow, string parentMember)
        {
            if (!d.Visible) return;
            var member = (d.DataMember ?? "").Trim('.');
            var prefix = parentMember.Trim('.');
            object? source = prefix.Length > 0 && member.StartsWith(prefix + ".") ? Navigate(parentRow, member[(prefix.Length + 1)..])
                : prefix.Length == 0 && parentRow != null && member.Length > 0 ? Navigate(parentRow, member)
                : Navigate(d.DataSource, member);
            var rows = Rows(source);
            // With no data source at all (its own nor the report's), a detail report prints its detail once (DetailCountOnEmptyDataSource 1).
            if (rows.Count == 0 && d.DataSource == null && parentRow == null) rows.Add(null);
            if (rows.Count == 0) return;
            foreach (var b in d.Bands.OfType<GroupHeaderBand>()) Band(b, rows[0], member);
            foreach (var b in d.Bands.OfType<ReportHeaderBand>()) Band(b, rows[0], member);
            foreach (var row in rows)
            {
                foreach (var b in d.Bands.OfType<DetailBand>()) Band(b, row, member);
                foreach (var n in d.Bands.OfType<DetailReportBand>().OrderBy(n => n.Level)) Detail(n, row, member);
            }
            foreach (var b in d.Bands.OfType<GroupFooterBand>()) Footer(b, rows, member);
            foreach (var b in d.Bands.OfType<ReportFooterBand>()) Footer(b, rows, member);
        }

        /// <summary>A footer band: its fields take the last row, its aggregates (Sum([X])) run over all its rows.</summary>
        private void Footer(Band band, List<object?> rows, string member) { _group = rows; Band(band, rows[^1], member); _group = null; }

        private void Band(Band band, object? row, string member)
        {
            if (!band.Visible) return;
            float bottom = Math.Max(band.HeightF, Controls(band.Controls, row, 0, _y));
            _y += bottom;
            foreach (var sub in band.SubBands) Band(sub, row, member);
        }

        /// <summary>Adds the controls of a band or panel; one that grew moves the ones below it down. Returns the bottom reached.</summary>
        private float Controls(IEnumerable<XRControl> controls, object? row, float dx, float y)
        {
            float bottom = 0;
            var laid = new List<(float Top, float Bottom, float Down)>();
            foreach (var c in controls.OrderBy(c => c.TopF))
            {
                float down = laid.Where(l => l.Top < c.TopF && l.Bottom <= c.TopF).Select(l => l.Down).DefaultIfEmpty(0).Max();
                float reached = Control(c, row, dx, y + down);
                laid.Add((c.TopF, c.TopF + c.HeightF, down + Math.Max(0, reached - c.TopF - c.HeightF)));
                bottom = Math.Max(bottom, down + reached);
            }
            return bottom;
        }

        /// <summary>Adds the control and its children; returns the bottom it reached relative to its band.</summary>
        private float Control(XRControl c, object? row, float dx, float bandY)
        {
            if (!c.Visible) return 0;
            // A [Field] in the text is that field's value in the row (mail merge).
            var text = Regex.Replace(c.Text ?? "", @"\[([^\[\]]+)\]", m => row != null && TypeDescriptor.GetProperties(row).Find(m.Groups[1].Value, false) is { } p
                ? Convert.ToString(p.GetValue(row)) ?? "" : m.Value);
            // A rich text shows the text of its HTML, a line for each paragraph or line break.
            if (c is XRRichText rich)
                text = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(rich.Html, @"</p>|<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "")).Trim();
            foreach (var eb in c.ExpressionBindings)
            {
                var value = Evaluate(eb.Expression, row);
                if (eb.PropertyName == "Text") text = value is null ? "" : string.IsNullOrEmpty(c.TextFormatString) ? Convert.ToString(value) ?? "" : string.Format(c.TextFormatString, value);
                else if (eb.PropertyName == "Visible" && value is bool v && !v) return 0;
            }
            byte[]? image = (c as XRPictureBox)?.ImageSource?.Image?.Data;
            if (c is XRBarCode) image = null;
            float x = dx + c.LeftF;
            float top = c.TopF, bottom = c.TopF + c.HeightF;
            if (c is XRPanel) bottom = Math.Max(bottom, c.TopF + Controls(c.Controls, row, x, bandY + c.TopF));
            else if (!string.IsNullOrEmpty(text) || image != null || c is XRLine)
            {
                // WordWrap breaks the text at the control's width; CanGrow makes the control as tall as its lines.
                if (image == null && c is not (XRLine or XRBarCode))
                {
                    if (c.WordWrap && c.WidthF > 0) text = Wrap(text, c.Font, c.WidthF / _perInch * 72f);
                    if (c.CanGrow) bottom = Math.Max(bottom, top + text.Split('\n').Length * (float)ReportPdfWriter.LineHeightPoints(c.Font) * _perInch / 72f);
                }
                Items.Add(new LaidItem(x, bandY + top, c.WidthF, bottom - top, text, c.Font, c.TextAlignment, c, image));
            }
            return bottom;
        }

        /// <summary>Breaks each line of the text at spaces (inside a word where one word is too wide) to fit the width in points.</summary>
        private static string Wrap(string text, DXFont font, float width)
        {
            bool Fits(string s) => ReportPdfWriter.MeasurePoints(s, font).Width <= width + 0.5;
            var lines = new List<string>();
            foreach (var paragraph in text.Replace("\r", "").Split('\n'))
            {
                string? line = null;
                foreach (var word in paragraph.Split(' '))
                {
                    if (line?.Length > 0 && !Fits(line + " " + word)) { lines.Add(line); line = word; }
                    else line = line != null ? line + " " + word : word;
                    while (line.Length > 1 && !Fits(line))
                    {
                        int n = line.Length - 1;
                        while (n > 1 && !Fits(line[..n])) n--;
                        lines.Add(line[..n]);
                        line = line[n..];
                    }
                }
                lines.Add(line!);
            }
            return string.Join("\n", lines);
        }

        private object? Evaluate(string expression, object? row)
        {
            try
            {
                var props = row != null ? TypeDescriptor.GetProperties(row) : new PropertyDescriptorCollection([]);
                return new ExpressionEvaluator(props, CriteriaOperator.Parse(expression)).Evaluate(row, _group);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static object? Navigate(object? source, string? member)
        {
            if (string.IsNullOrEmpty(member?.Trim('.'))) return source;
            var current = source;
            foreach (var part in member.Trim('.').Split('.'))
            {
                if (current is IEnumerable e and not string) current = e.Cast<object?>().FirstOrDefault();
                if (current == null) return null;
                current = current.GetType().GetProperty(part)?.GetValue(current);
            }
            return current;
        }

        private static List<object?> Rows(object? source) =>
            source switch { null => [], string s => [s], IEnumerable e => e.Cast<object?>().ToList(), _ => [source] };
    }
}
