/*
 * Describes one column of a print layout: literal text, an expression or an image, plus
 * PrintColumnSettings for start position, width, alignment and styling. ColumnExpression joins
 * text and expression into one expression, and GetEditorText turns that into a fixed-width preview
 * sized to the column.
 */
using System;
using miteRen.Common.Utils;
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Utilities;

public class PrintColumn
{
    public PrintColumn()
    {
        Id = GuidHelper.GetUUID();
    }

    public PrintColumn(string text, PrintColumnSettings settings)
    {
        Id = GuidHelper.GetUUID();
        Text = text;
        Settings = settings;
    }

    public PrintColumn(string expression, PrintColumnSettings settings, string text = "")
    {
        Id = GuidHelper.GetUUID();
        Settings = settings;
        Expression = expression;
        Text = text;
    }

    public string Text { get; set; } = string.Empty;
    public string Expression { get; set; } = string.Empty;
    public Image Image { get; set; } = new();

    public PrintColumnSettings Settings { get; set; } = new();
    public string ColumnBind { get; set; } = string.Empty;
    public string Id { get; set; }

    /// <summary>
    /// Quotes the text and joins it to the expression with ' + ', so Text 'Qty' and Expression x
    /// give 'Qty' + x; a named image replaces the whole result.
    /// </summary>
    public string ColumnExpression
    {
        get
        {
            var result = "";
            if (!string.IsNullOrEmpty(Text))
            {
                result = result + "'" + Text + "'";
                if (!string.IsNullOrEmpty(Expression)) result = result + " + ";
            }

            if (!string.IsNullOrEmpty(Expression)) result += Expression;

            if (Image != null && !string.IsNullOrEmpty(Image.Name)) result = Image.Name;

            return result;
        }
    }

    /// <summary>
    /// Strips quotes and ' + ' joiners, then fits Settings.Length (0 when unset). Too-long text:
    /// left keeps length - 3 characters (at least 1) and dots; center takes length - 4 from index 2
    /// with two dots each side; right takes length - 3 from index 3 behind three dots. At width 8,
    /// 'Description' gives 'Descr...', '..scri..' and '...cript'. Short text is space-padded, any
    /// odd extra space going right in center.
    /// </summary>
    public string GetEditorText()
    {
        var txt = ColumnExpression;

        txt = txt.Replace("'", "");
        txt = txt.Replace(" + ", "");

        var lenCol = Settings.Length.GetValueOrDefault();

        if (Settings.Alignment == Emitters.Align.Left)
        {
            if (txt.Length > lenCol)
                txt = txt.Substring(0, Math.Max(lenCol - 3, 1)).PadRight(lenCol, '.');
            else if (txt.Length < lenCol) txt = txt.PadRight(lenCol, ' ');
        }

        if (Settings.Alignment == Emitters.Align.Center)
        {
            if (txt.Length > lenCol)
            {
                if (txt.Length > 1) txt = txt.Substring(2, Math.Max(lenCol - 4, 0)).PadLeft(Math.Max(lenCol - 2, 0), '.').PadRight(lenCol, '.');
            }
            else if (txt.Length < lenCol)
            {
                var space = lenCol - txt.Length;
                txt = txt.PadLeft(txt.Length + space / 2, ' ').PadRight(lenCol, ' ');
            }
        }

        if (Settings.Alignment == Emitters.Align.Right)
        {
            if (txt.Length > lenCol)
                txt = txt.Substring(Math.Min(3, txt.Length), Math.Max(lenCol - 3, 0)).PadLeft(lenCol, '.');
            else if (txt.Length < lenCol) txt = txt.PadLeft(lenCol, ' ');
        }

        return txt;
    }

    public bool IsExpression
    {
        get
        {
            if (!string.IsNullOrEmpty(Expression)) return true;
            return false;
        }
    }
}

public class PrintColumnSettings
{
    public int? BeginIndex { get; set; }
    /// <summary>
    /// Last position covered: start 5 with length 3 ends at 7; null while either value is null.
    /// </summary>
    public int? EndIndex => BeginIndex - 1 + Length;

    public int? Length { get; set; } = 1;
    public bool isExpression { get; set; } = false;
    public int? ColCount { get; set; }
    public bool AllowNewLine { get; set; } = true;
    public bool AllowTrim { get; set; } = true;
    public bool AssignExtraSpace { get; set; }
    public Emitters.Align Alignment { get; set; }

    public string Caption { get; set; } = string.Empty;

    public bool IsBold { get; set; } = false;
    public bool IsItalic { get; set; } = false;
    public bool IsUnderlined { get; set; } = false;
    public bool IsLine { get; set; } = false;

    /// <summary>
    /// Gives Length - 1 when both values are set (7 - 5 = 2 above); an unset value counts as 0.
    /// </summary>
    public int GetLength()
    {
        return EndIndex.GetValueOrDefault() - BeginIndex.GetValueOrDefault();
    }

    public override string ToString()
    {
        return Caption;
    }
}

public class PrintColumnDto : PrintColumn
{
    public PrintColumnDto(string text, PrintColumnSettings settings) : base(text, settings)
    {
    }
    
    public int OldBeginIndex { get; set; }
    public int Width { get; set; }
    public int Row { get; set; }
    public int Tab { get; set; }
}
