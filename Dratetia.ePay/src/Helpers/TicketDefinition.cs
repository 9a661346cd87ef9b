/*
 * Builds a printable ticket description and turns it into compact JSON by hand. Each Add method
 * creates Texts on first use, appends one TextField tagged with an optional EscapeType, and
 * returns the same instance so calls can be chained. ToJson then writes the intensity and every
 * field in insertion order. The nested enums are written into the JSON as their integer values.
 */
using System.Text;

namespace Dratetia.ePay.Helpers;
public class TicketDefinition
{
    /// <summary>
    /// Defaults to 0xFF (255) and is written as a bare number under the "intensity" key.
    /// </summary>
    public byte Intensity { get; set; } = 0xFF;
    public TicketDefinition() { }

    /// <summary>
    /// Stays null until the first Add call; while it is null, ToJson returns "{}" with no
    /// intensity.
    /// </summary>
    public List<TextField> Texts { get; set; }

    public TicketDefinition AddText(
        string text,
        TextFont? font = null,
        TextLayout? layout = null,
        bool inverse = false
    )
    {
        Texts ??= [];
        Texts.Add(new TextField
        {
            Text = text,
            Font = font,
            Layout = layout,
            Inverse = inverse
        });
        return this;
    }

    /// <summary>
    /// The default layout Left|Right|NewlineAfter is 0x203 (515) in the JSON, because Left|Right is
    /// the same value as Center (3).
    /// </summary>
    public TicketDefinition AddQR(
        string text,
        int scale = 1,
        TextLayout? layout = TextLayout.Left | TextLayout.Right | TextLayout.NewlineAfter
    )
    {
        Texts ??= [];
        Texts.Add(new TextField
        {
            Text = text,
            Layout = layout,
            Escape = EscapeType.QR,
            BarcodeScale = scale
        });
        return this;
    }


    public TicketDefinition AddBarcodeCode(
        string text,
        BarcodeSymbology symbology,
        int? height = 1,
        int? scale = 1,
        TextLayout? layout = TextLayout.Left | TextLayout.Right | TextLayout.NewlineAfter
    )
    {
        Texts ??= [];

        // A plain cast would not work, because the two enums number the same symbology
        // differently, e.g. CODE128 is 1 here but 3 as an EscapeType; an undefined symbology value
        // throws.
        var escape = symbology switch
        {
            BarcodeSymbology.QR => EscapeType.QR,
            BarcodeSymbology.EAN13 => EscapeType.EAN13,
            BarcodeSymbology.CODE128 => EscapeType.CODE128,
            BarcodeSymbology.CODE39 => EscapeType.CODE39,
            _ => throw new Exception("Unknown symbology"),
        };

        // Height is dropped for QR, so the JSON has no barcode_height key and matches what AddQR
        // produces for the same text, scale and layout.
        if (symbology == BarcodeSymbology.QR)
        {
            height = null;
        }

        Texts.Add(new TextField
        {
            Text = text,
            Layout = layout,
            Escape = escape,
            BarcodeScale = scale,
            BarcodeHeight = height
        });
        return this;
    }


    public TicketDefinition AddImage(
        string text,
        TextLayout? layout = TextLayout.Left | TextLayout.Right | TextLayout.NewlineAfter
    )
    {
        Texts ??= [];
        Texts.Add(new TextField
        {
            Text = text,
            Layout = layout,
            Escape = EscapeType.EmbeddedImage
        });
        return this;
    }

    /// <summary>
    /// The line count travels as text; the default produces {"txt":"10","escape":4}.
    /// </summary>
    public TicketDefinition AddEndOfTicket(int lines = 10)
    {
        Texts ??= [];
        Texts.Add(new TextField
        {
            Text = lines.ToString(),
            Escape = EscapeType.EndOfTicket
        });
        return this;
    }

    /// <summary>
    /// Spacer has escape value 0, which is still written because only a null Escape is omitted; the
    /// default produces {"txt":"1","escape":0}.
    /// </summary>
    public TicketDefinition AddSpacer(int lines = 1)
    {
        Texts ??= [];
        Texts.Add(new TextField
        {
            Text = lines.ToString(),
            Escape = EscapeType.Spacer
        });
        return this;
    }

    /// <summary>
    /// Example: new TicketDefinition().AddText("Hi").ToJson() gives
    /// {"intensity":255,"texts":[{"txt":"Hi"}]}.
    /// </summary>
    public string ToJson()
    {
        if (Texts == null)
            return "{}";

        var sb = new StringBuilder();
        sb.Append("{");

        sb.AppendFormat("\"intensity\":{0}", Intensity);

        if (Texts != null)
        {
            sb.Append(",\"texts\":[");
            foreach (var text in Texts)
            {
                var json = text.ToJson();
                sb.Append(json + ",");
            }
            // Every element is appended with a trailing comma, and the last one is trimmed here;
            // if Texts is an empty list, the result is "texts":[].
            if (Texts.Count > 0 && sb[^1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("]");
        }

        sb.Append("}");
        return sb.ToString();
    }

    public class TextField
    {
        public string Text { get; set; }
        public TextFont? Font { get; set; }
        public TextLayout? Layout { get; set; }
        public bool Inverse { get; set; }
        public EscapeType? Escape { get; set; }
        public int? BarcodeScale { get; set; }
        public int? BarcodeHeight { get; set; }

        /// <summary>
        /// Only set members are written, each followed by a comma that is trimmed at the end; a
        /// field with nothing set gives "{}", because the last character is then '{'.
        /// </summary>
        internal string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            // Text is JSON-escaped so quotes, backslashes and control characters stay inside the string.
            if (Text != null)
                sb.AppendFormat("\"txt\":\"{0}\",", Messages.TextField.EscapeJson(Text));

            // Enums are written as numbers, e.g. Size14 gives "font":129.
            if (Font.HasValue)
                sb.AppendFormat("\"font\":{0},", (int)Font.Value);

            if (Layout.HasValue)
                sb.AppendFormat("\"layout\":{0},", (int)Layout.Value);

            if (Inverse)
                sb.AppendFormat("\"inverse\":true,");

            if (Escape.HasValue)
                sb.AppendFormat("\"escape\":{0},", (int)Escape.Value);

            if (BarcodeScale.HasValue)
                sb.AppendFormat("\"barcode_scale\":{0},", BarcodeScale.Value);

            if (BarcodeHeight.HasValue)
                sb.AppendFormat("\"barcode_height\":{0},", BarcodeHeight.Value);

            if (sb[^1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");

            return sb.ToString();

        }
    }

    /// <summary>
    /// The second group holds aliases of the sized members, e.g. Normal and Size14 both equal 0x81,
    /// so ToString on such a value may return either name.
    /// </summary>
    public enum TextFont
    {
        Size10          = 0x7C,    //(124)
        Size10Bold      = 0x7D,    //(125)
        Size12          = 0x7F,    //(127)
        Size12Bold      = 0x80,    //(128)
        Size14          = 0x81,    //(129)
        Size14Bold      = 0x82,    //(130)
        Size16          = 0x83,    //(131)
        Size16Bold      = 0x84,    //(132)

        Small = 0x7C,       //(124)
        SmallBold = 0x7D,   //(125)
        Normal = 0x81,      //(129)
        NormalBold = 0x82,  //(130)
        Large = 0x83,       //(131)
        LargeBold = 0x84    //(132)
    }

    /// <summary>
    /// Center equals Left|Right, so HasFlag(Left) is also true for Center; the newline bits lie
    /// apart from these and combine with them.
    /// </summary>
    [Flags]
    public enum TextLayout
    {
        Left = 0x001,
        Right = 0x002,
        Center = 0x003,
        NewlineBefore = 0x100,
        NewlineAfter = 0x200
    }

    public enum EscapeType
    {
        Spacer          = 0,
        QR              = 2,            //<textValueBarcode>
        CODE128         = 3,            //<textValueBarcode>
        EndOfTicket     = 4,        //number of lines
        EmbeddedImage   = 5,
        CODE39          = 8,           //<textValueBarcode>
        EAN13           = 9             //<textValueBarcode>
    }

    /// <summary>
    /// These are the choices offered to callers; AddBarcodeCode maps them to EscapeType values,
    /// since their implicit values 0 to 3 differ from those.
    /// </summary>
    public enum BarcodeSymbology
    {
        QR,
        CODE128,
        CODE39,
        EAN13
    }
}
