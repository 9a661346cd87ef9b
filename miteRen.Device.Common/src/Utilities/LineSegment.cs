/*
 * Describes one piece of a print line by its start index and length, holding either literal text
 * or an expression (IsExpression tells which), an optional caption, an image and its row
 * placement.
 */
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Utilities;

public class LineSegment
{
    public LineSegment(int beginIndex, int length, string textOrExpression, bool isExpression = false, string caption = "")
    {
        IsExpression = isExpression;
        Image = new Image();
        Text = textOrExpression;
        Caption = caption;
        BeginIndex = beginIndex;
        Length = length;
    }
    public bool IsExpression { get; private set; }
    public Image Image { get; set; }
    public string Text { get; private set; }
    public string Caption { get; private set; }
    public int BeginIndex { get; private set; }
    public int Length { get; private set; }
    public bool MultiRow { get; set; }
    public bool Bold { get; private set; }
    public bool Underline { get; private set; }
    public int Row { get; set; }

    /// <summary>
    /// Bold and underline can only be switched on; nothing in this type clears them once set.
    /// </summary>
    public void SetBold()
    {
        Bold = true;
    }

    public void SetUnderline()
    {
        Underline = true;
    }
}
