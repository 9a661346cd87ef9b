/*
 * Text formats: PlainText, HTML or RTF; PlainText is 0, the default.
 */
namespace miteRen.Common.Enumerations
{
    public enum Format
    {
        PlainText,
        HTML,
        RTF
    }
}
