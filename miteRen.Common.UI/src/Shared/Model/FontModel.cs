/*
 * Font styling values kept as CSS-style strings, with a default for each property.
 */
namespace miteRen.Common.UI.Shared.Model;

public class FontModel
{
    public string FontFamily { get; set; } = "inherit";
    public string FontSize { get; set; } = "14px";
    public string FontWeight { get; set; } = "600";
    public string Color { get; set; } = "#424242";
}
