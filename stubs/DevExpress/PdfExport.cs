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
    /// <summary>
    /// Paginate converts ReportLayout items from report units to points and sorts them onto pages,
    /// and Write draws each page's watermarks and items with PDFsharp. MeasurePoints and
    /// LineHeightPoints give metrics from the same fonts the writer draws with, and those fonts
    /// reach PDFsharp through ReportFontResolver.
    /// </summary>
    internal record PlacedItem(LaidItem Item, double X, double Y, double W, double H);

    internal static class ReportPdfWriter
    {
        static ReportPdfWriter()
        {
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new ReportFontResolver();
        }

        // A bold simulated from a font's one face (ReportFontResolver) is measured with the regular face's widths, as a monospace bold has them; it is still drawn bold.
        public static XSize MeasurePoints(string text, DXFont font)
        {
            var gfx = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
            return gfx.MeasureString(text, ToXFont(font, font.Bold && !ReportFontResolver.SimulatesBold(font.Name, font.Bold)));
        }

        public static double LineHeightPoints(DXFont font) => ToXFont(font).GetHeight();

        private static XFont ToXFont(DXFont font) => ToXFont(font, font.Bold);

        private static XFont ToXFont(DXFont font, bool bold) =>
            new(font.Name, Math.Max(font.Size, 1), (bold ? XFontStyleEx.Bold : 0) | (font.Italic ? XFontStyleEx.Italic : 0));

        /// <summary>
        /// Splits the laid-out report into pages. Roll paper is one page as long as its content;
        /// other paper kinds are A4 (or letter/A5) pages, items placed by their top edge.
        /// </summary>
        public static List<DevExpress.XtraPrinting.Page> Paginate(XtraReport report)
        {
            var layout = ReportLayout.Build(report);
            float perInch = report.UnitsPerInch;
            double Pt(float v) => v / perInch * 72.0;
            bool roll = report.RollPaper || report.PaperKind == DXPaperKind.Custom;
            var (wMm, hMm) = report.PaperMillimeters;
            double pageW = roll && report.PageWidth > 0 ? Pt(report.PageWidth) : XUnit.FromMillimeter(wMm).Point;
            double pageH = XUnit.FromMillimeter(hMm).Point;
            if (report.Landscape && !roll) (pageW, pageH) = (pageH, pageW);
            double left = Pt(report.Margins.Left), top = Pt(report.Margins.Top), bottom = Pt(report.Margins.Bottom);
            double contentH = layout.Items.Count == 0 ? 0 : layout.Items.Max(i => Pt(i.Y + i.H));
            if (roll) pageH = report.PageHeight > 0 ? Math.Max(Pt(report.PageHeight), top + contentH + bottom) : top + contentH + bottom + 1;
            double usable = Math.Max(1, pageH - top - bottom);

            var pages = new List<DevExpress.XtraPrinting.Page>();
            DevExpress.XtraPrinting.Page PageAt(int index)
            {
                while (pages.Count <= index) pages.Add(new DevExpress.XtraPrinting.Page(report, pageW, pageH));
                return pages[index];
            }
            PageAt(0);
            foreach (var item in layout.Items)
            {
                double y = Pt(item.Y);
                int index = roll ? 0 : (int)(y / usable);
                PageAt(index).Items.Add(new PlacedItem(item, left + Pt(item.X), top + y - index * usable, Math.Max(Pt(item.W), 1), Math.Max(Pt(item.H), 1)));
            }
            return pages;
        }

        public static void Write(XtraReport report, Stream stream)
        {
            if (report.PrintingSystem.Pages.Count == 0) report.CreateDocument();
            using var doc = new PdfDocument();
            doc.Info.Title = report.Name;
            foreach (var page in report.PrintingSystem.Pages)
            {
                var p = doc.AddPage();
                p.Width = XUnit.FromPoint(page.Width);
                p.Height = XUnit.FromPoint(page.Height);
                using var gfx = XGraphics.FromPdfPage(p);
                foreach (var w in page.Report.Watermarks) DrawWatermark(gfx, w, page);
                foreach (var placed in page.Items) Draw(gfx, placed);
            }
            doc.Save(stream, false);
        }

        private static void DrawWatermark(XGraphics gfx, DevExpress.XtraPrinting.Drawing.Watermark w, DevExpress.XtraPrinting.Page page)
        {
            if (string.IsNullOrEmpty(w.Text)) return;
            var state = gfx.Save();
            gfx.TranslateTransform(page.Width / 2, page.Height / 2);
            if (w.TextDirection == DevExpress.XtraPrinting.Drawing.DirectionMode.ForwardDiagonal) gfx.RotateTransform(-Math.Atan2(page.Height, page.Width) * 180 / Math.PI);
            else if (w.TextDirection == DevExpress.XtraPrinting.Drawing.DirectionMode.BackwardDiagonal) gfx.RotateTransform(Math.Atan2(page.Height, page.Width) * 180 / Math.PI);
            else if (w.TextDirection == DevExpress.XtraPrinting.Drawing.DirectionMode.Vertical) gfx.RotateTransform(-90);
            int alpha = (int)(255 * (1 - Math.Clamp(w.TextTransparency, 0, 255) / 255.0));
            var brush = new XSolidBrush(XColor.FromArgb(Math.Max(alpha, 24), 128, 128, 128));
            var font = new XFont(w.Font?.Name ?? "Roboto Mono", Math.Max(w.Font?.Size ?? 48, 1), XFontStyleEx.Bold);
            gfx.DrawString(w.Text, font, brush, new XRect(-page.Width, -page.Height / 2, page.Width * 2, page.Height), XStringFormats.Center);
            gfx.Restore(state);
        }

        private static void Draw(XGraphics gfx, PlacedItem placed)
        {
            var item = placed.Item;
            var rect = new XRect(placed.X, placed.Y, placed.W, placed.H);
            // A line is always one thin black horizontal stroke across the control's middle,
            // unlike DevExpress's XRLine, which follows its direction, width and style.
            if (item.Control is XRLine)
            {
                gfx.DrawLine(XPens.Black, rect.Left, rect.Top + rect.Height / 2, rect.Right, rect.Top + rect.Height / 2);
                return;
            }
            // An image is stretched to fill the control's rectangle, and no sizing mode is
            // applied, whereas DevExpress's XRPictureBox applies one.
            if (item.Image != null)
            {
                using var ms = new MemoryStream(item.Image);
                using var img = XImage.FromStream(ms);
                gfx.DrawImage(img, rect);
                return;
            }
            // Only QR and Code 128 barcodes are drawn as bars, and an XRBarCode of any other
            // symbology falls through and is drawn as its text.
            if (item.Control is XRBarCode { Symbology: DevExpress.XtraPrinting.BarCode.QRCodeGenerator qr })
            {
                DrawQrCode(gfx, rect, item.Text, qr.ErrorCorrectionLevel);
                return;
            }
            if (item.Control is XRBarCode { Symbology: DevExpress.XtraPrinting.BarCode.Code128Generator })
            {
                DrawCode128(gfx, rect, item.Text);
                return;
            }
            var font = ToXFont(item.Font);
            // Text breaks only at its own line breaks and is never wrapped to the control's width,
            // unlike XRLabel, whose WordWrap is on by default.
            var lines = item.Text.Replace("\r", "").Split('\n');
            double lineH = font.GetHeight();
            // The lines sit as one block at the top, middle or bottom of the control, each aligned left, centre or right.
            var (format, vertical) = Format(item.Align);
            double top = rect.Y + (rect.Height - lines.Length * lineH) * vertical;
            for (int i = 0; i < lines.Length; i++)
                gfx.DrawString(lines[i], font, XBrushes.Black, new XRect(rect.X, top + i * lineH, rect.Width, lineH), format);
        }

        /// <summary>The QR code's modules as black squares, the code centred in the control.</summary>
        private static void DrawQrCode(XGraphics gfx, XRect rect, string text, DevExpress.XtraPrinting.BarCode.QRCodeErrorCorrectionLevel level)
        {
            using var generator = new QRCoder.QRCodeGenerator();
            using var data = generator.CreateQrCode(text, Enum.Parse<QRCoder.QRCodeGenerator.ECCLevel>(level.ToString()));
            var modules = data.ModuleMatrix;
            double size = Math.Min(rect.Width, rect.Height), cell = size / modules.Count;
            double left = rect.X + (rect.Width - size) / 2, top = rect.Y + (rect.Height - size) / 2;
            for (int y = 0; y < modules.Count; y++)
                for (int x = 0; x < modules[y].Count; x++)
                    if (modules[y][x]) gfx.DrawRectangle(XBrushes.Black, left + x * cell, top + y * cell, cell, cell);
        }

        /// <summary>The Code 128 bars (ZXing.Net's encoder) across the control's width.</summary>
        private static void DrawCode128(XGraphics gfx, XRect rect, string text)
        {
            if (text.Length == 0) return;
            var bars = new ZXing.OneD.Code128Writer().encode(text);
            double width = rect.Width / bars.Length;
            for (int x = 0; x < bars.Length; x++)
                if (bars[x]) gfx.DrawRectangle(XBrushes.Black, rect.X + x * width, rect.Y, width, rect.Height);
        }

        /// <summary>
        /// The justify values reach the default arm, so justified text is drawn top-left, even for
        /// MiddleJustify and BottomJustify.
        /// </summary>
        private static (XStringFormat, double) Format(TextAlignment a) => a switch
        {
            TextAlignment.TopCenter => (XStringFormats.TopCenter, 0),
            TextAlignment.TopRight => (XStringFormats.TopRight, 0),
            TextAlignment.MiddleLeft => (XStringFormats.TopLeft, 0.5),
            TextAlignment.MiddleCenter => (XStringFormats.TopCenter, 0.5),
            TextAlignment.MiddleRight => (XStringFormats.TopRight, 0.5),
            TextAlignment.BottomLeft => (XStringFormats.TopLeft, 1),
            TextAlignment.BottomCenter => (XStringFormats.TopCenter, 1),
            TextAlignment.BottomRight => (XStringFormats.TopRight, 1),
            _ => (XStringFormats.TopLeft, 0)
        };
    }

    /// <summary>
    /// Gives PDFsharp font bytes: a font added to DXFontRepository under the family name, else a
    /// monospace TrueType font found under the system font folders.
    /// </summary>
    internal sealed class ReportFontResolver : IFontResolver
    {
        private static readonly string[] Dirs = ["/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts)];

        // A bold style of a font added to DXFontRepository (one face) is drawn from its bytes with bold simulated.
        public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic) =>
            new($"{familyName}|{(bold ? "B" : "")}{(italic ? "I" : "")}", SimulatesBold(familyName, bold), false);

        internal static bool SimulatesBold(string family, bool bold) => bold && Added(family) != null;

        // The bytes of a font added to DXFontRepository under the family name, if they are a TrueType font.
        private static byte[]? Added(string family)
        {
            lock (DXFontRepository.Instance.Added)
                return DXFontRepository.Instance.Added.TryGetValue(family, out var bytes) && IsFont(bytes) ? bytes : null;
        }

        private static bool IsFont(byte[] b) =>
            b.Length > 12 && ((b[0] == 0 && b[1] == 1 && b[2] == 0 && b[3] == 0) || (b[0] == 't' && b[1] == 'r' && b[2] == 'u' && b[3] == 'e'));

        public byte[]? GetFont(string faceName)
        {
            var family = faceName.Split('|')[0];
            if (Added(family) is { } bytes) return bytes;
            var bold = faceName.EndsWith("B") || faceName.EndsWith("BI");
            var candidates = Dirs.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d))
                .SelectMany(d => Directory.EnumerateFiles(d, "*.ttf", SearchOption.AllDirectories)).ToList();
            string[] wanted = bold ? ["LiberationMono-Bold", "DejaVuSansMono-Bold", "courbd"] : ["LiberationMono-Regular", "DejaVuSansMono", "cour"];
            // A family that was not added to DXFontRepository is drawn with a monospace system
            // font, or else with the first TrueType file found, rather than with the named family
            // that DevExpress would use.
            var file = wanted.Select(w => candidates.FirstOrDefault(c => Path.GetFileNameWithoutExtension(c).Equals(w, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(f => f != null)
                       ?? candidates.FirstOrDefault();
            return file == null ? null : File.ReadAllBytes(file);
        }
    }
}
