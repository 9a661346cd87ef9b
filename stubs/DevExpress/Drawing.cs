// Stand-in for DevExpress.Drawing, DevExpress.Drawing.Printing and DevExpress.Utils: fonts, images,
// paper kinds and margins as plain values. Not the vendor's code; written from the callers.
using System.Drawing;

namespace DevExpress.Drawing
{
    /// <summary>
    /// Added fonts feed the PDF writer's font resolver as bytes, and an image's size comes from its
    /// header bytes without the image being decoded.
    /// </summary>
    public enum DXGraphicsUnit { World, Display, Pixel, Point, Inch, Document, Millimeter }

    /// <summary>
    /// This class is empty here, unlike DevExpress's DXStringFormat, which carries alignment,
    /// trimming and format flags.
    /// </summary>
    public class DXStringFormat { }

    public enum DXDashStyle { Solid, Dash, Dot, DashDot, DashDotDot }

    [Flags]
    public enum DXFontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    public class DXFont
    {
        public DXFont(string name, float size, DXFontStyle style = DXFontStyle.Regular) { Name = name; Size = size; Style = style; }
        public DXFont(DXFont prototype, DXFontStyle style) : this(prototype.Name, prototype.Size, style) { }
        public string Name { get; }
        public float Size { get; }
        public DXFontStyle Style { get; }
        public bool Bold => Style.HasFlag(DXFontStyle.Bold);
        public bool Italic => Style.HasFlag(DXFontStyle.Italic);
        public bool Underline => Style.HasFlag(DXFontStyle.Underline);
    }

    /// <summary>An image kept as its encoded bytes; the size is read from the PNG or JPEG header.</summary>
    public class DXImage
    {
        public DXImage(byte[] data) { Data = data; Size = ImageHeader.ReadSize(data); }
        public byte[] Data { get; }
        public Size Size { get; }
        public int Width => Size.Width;
        public int Height => Size.Height;

        public static DXImage FromStream(Stream stream)
        {
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return new DXImage(ms.ToArray());
        }
    }

    internal static class ImageHeader
    {
        public static Size ReadSize(byte[] d)
        {
            if (d.Length > 24 && d[0] == 0x89 && d[1] == (byte)'P')
                return new Size(BE(d, 16), BE(d, 20));
            for (int i = 2; i + 9 < d.Length && d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8;)
            {
                if (d[i] != 0xFF) break;
                byte marker = d[i + 1];
                int len = (d[i + 2] << 8) | d[i + 3];
                if (marker is >= 0xC0 and <= 0xC3) return new Size((d[i + 7] << 8) | d[i + 8], (d[i + 5] << 8) | d[i + 6]);
                i += 2 + len;
            }
            return Size.Empty;
        }

        private static int BE(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
    }

    /// <summary>
    /// The fonts known to the stand-in renderer: those added from a stream or file (kept as bytes for
    /// the PDF export) and the monospace fallback it finds on the system.
    /// </summary>
    public sealed class DXFontRepository : IDisposable
    {
        public static DXFontRepository Instance { get; } = new();
        internal Dictionary<string, byte[]> Added { get; } = new(StringComparer.OrdinalIgnoreCase);

        public IReadOnlyList<DXFontFamilyInfo> GetFonts() =>
            Added.Keys.Append("Roboto Mono").Distinct().Select(n => new DXFontFamilyInfo(n)).ToList();

        public void AddFont(Stream stream)
        {
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            // Every font added from a stream is filed as Roboto Mono and replaces the last one,
            // whereas DevExpress registers it under the family name inside the font.
            lock (Added) Added["Roboto Mono"] = ms.ToArray();
        }

        public void AddFont(string path) { lock (Added) Added[Path.GetFileNameWithoutExtension(path)] = File.ReadAllBytes(path); }
        public void Dispose() { lock (Added) Added.Clear(); }
    }

    public record DXFontFamilyInfo(string Name);
}

namespace DevExpress.Drawing.Printing
{
    public enum DXPaperKind { Custom = 0, Letter = 1, A4 = 9, A5 = 11 }

    public class DXMargins
    {
        public DXMargins() { }
        public DXMargins(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
    }
}

namespace DevExpress.Utils
{
    public struct PointFloat(float x, float y)
    {
        public float X { get; set; } = x;
        public float Y { get; set; } = y;
    }
}
