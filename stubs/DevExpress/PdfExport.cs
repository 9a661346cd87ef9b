// Stand-in part of DevExpress Reporting: writes a laid-out report to PDF with PDFsharp.
// Not the vendor's code; written from the callers.
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.XtraReports.UI
{
    internal static class ReportPdfWriter
    {
        static ReportPdfWriter()
        {
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new ReportFontResolver();
        }

        public static XSize MeasurePoints(string text, DXFont font)
        {
            var gfx = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
            return gfx.MeasureString(text, ToXFont(font));
        }

        private static XFont ToXFont(DXFont font) =>
            new(font.Name, Math.Max(font.Size, 1), (font.Bold ? XFontStyleEx.Bold : 0) | (font.Italic ? XFontStyleEx.Italic : 0));

        public static void Write(XtraReport report, Stream stream)
        {
            var layout = ReportLayout.Build(report);
            float perInch = report.UnitsPerInch;
            double Pt(float v) => v / perInch * 72.0;
            bool roll = report.RollPaper || report.PaperKind == DXPaperKind.Custom;
            double pageW = roll && report.PageWidth > 0 ? Pt(report.PageWidth) : XUnit.FromMillimeter(210).Point;
            double pageH = XUnit.FromMillimeter(297).Point;
            if (report.Landscape && !roll) (pageW, pageH) = (pageH, pageW);
            double left = Pt(report.Margins.Left), top = Pt(report.Margins.Top), bottom = Pt(report.Margins.Bottom);
            double contentH = layout.Items.Count == 0 ? 0 : layout.Items.Max(i => Pt(i.Y + i.H));
            if (roll) pageH = report.PageHeight > 0 ? Math.Max(Pt(report.PageHeight), top + contentH + bottom) : top + contentH + bottom + 1;
            double usable = Math.Max(1, pageH - top - bottom);

            using var doc = new PdfDocument();
            doc.Info.Title = report.Name;
            var pages = new Dictionary<int, XGraphics>();
            XGraphics Page(int index)
            {
                while (!pages.ContainsKey(index))
                {
                    var p = doc.AddPage();
                    p.Width = XUnit.FromPoint(pageW);
                    p.Height = XUnit.FromPoint(pageH);
                    pages[pages.Count] = XGraphics.FromPdfPage(p);
                }
                return pages[index];
            }
            Page(0);

            foreach (var item in layout.Items)
            {
                double y = Pt(item.Y), h = Math.Max(Pt(item.H), 1), x = left + Pt(item.X), w = Math.Max(Pt(item.W), 1);
                int pageIndex = roll ? 0 : (int)(y / usable);
                var gfx = Page(pageIndex);
                var rect = new XRect(x, top + y - pageIndex * usable, w, h);
                if (item.Control is XRLine)
                {
                    gfx.DrawLine(XPens.Black, rect.Left, rect.Top + rect.Height / 2, rect.Right, rect.Top + rect.Height / 2);
                    continue;
                }
                if (item.Image != null)
                {
                    using var ms = new MemoryStream(item.Image);
                    using var img = XImage.FromStream(ms);
                    gfx.DrawImage(img, rect);
                    continue;
                }
                var font = ToXFont(item.Font);
                var lines = item.Text.Replace("\r", "").Split('\n');
                double lineH = font.GetHeight();
                for (int i = 0; i < lines.Length; i++)
                    gfx.DrawString(lines[i], font, XBrushes.Black, new XRect(rect.X, rect.Y + i * lineH, rect.Width, Math.Max(rect.Height, lineH)), Format(item.Align));
            }
            foreach (var g in pages.Values) g.Dispose();
            doc.Save(stream, false);
        }

        private static XStringFormat Format(TextAlignment a) => a switch
        {
            TextAlignment.TopCenter => XStringFormats.TopCenter,
            TextAlignment.TopRight => XStringFormats.TopRight,
            TextAlignment.MiddleLeft => XStringFormats.CenterLeft,
            TextAlignment.MiddleCenter => XStringFormats.Center,
            TextAlignment.MiddleRight => XStringFormats.CenterRight,
            TextAlignment.BottomLeft => XStringFormats.BottomLeft,
            TextAlignment.BottomCenter => XStringFormats.BottomCenter,
            TextAlignment.BottomRight => XStringFormats.BottomRight,
            _ => XStringFormats.TopLeft
        };
    }

    /// <summary>
    /// Gives PDFsharp font bytes: a font added to DXFontRepository under the family name, else a
    /// monospace TrueType font found under the system font folders.
    /// </summary>
    internal sealed class ReportFontResolver : IFontResolver
    {
        private static readonly string[] Dirs = ["/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts)];

        public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic) =>
            new($"{familyName}|{(bold ? "B" : "")}{(italic ? "I" : "")}");

        private static bool IsFont(byte[] b) =>
            b.Length > 12 && ((b[0] == 0 && b[1] == 1 && b[2] == 0 && b[3] == 0) || (b[0] == 't' && b[1] == 'r' && b[2] == 'u' && b[3] == 'e'));

        public byte[]? GetFont(string faceName)
        {
            var family = faceName.Split('|')[0];
            lock (DXFontRepository.Instance.Added)
                if (DXFontRepository.Instance.Added.TryGetValue(family, out var bytes) && IsFont(bytes)) return bytes;
            var bold = faceName.EndsWith("B") || faceName.EndsWith("BI");
            var candidates = Dirs.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d))
                .SelectMany(d => Directory.EnumerateFiles(d, "*.ttf", SearchOption.AllDirectories)).ToList();
            string[] wanted = bold ? ["LiberationMono-Bold", "DejaVuSansMono-Bold", "courbd"] : ["LiberationMono-Regular", "DejaVuSansMono", "cour"];
            var file = wanted.Select(w => candidates.FirstOrDefault(c => Path.GetFileNameWithoutExtension(c).Equals(w, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(f => f != null)
                       ?? candidates.FirstOrDefault();
            return file == null ? null : File.ReadAllBytes(file);
        }
    }
}
