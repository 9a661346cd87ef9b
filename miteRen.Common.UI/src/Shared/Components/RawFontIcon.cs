using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Components;

/// <summary>
/// Font icons named by their raw glyph names; each value is the FontIcon it is cast to.
/// </summary>
public enum RawFontIcon
{
    EnvelopeO = FontIcon.Envelope,
    Print = FontIcon.Print
}
