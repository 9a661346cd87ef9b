using miteRen.Common.Attributes.CodeTableSearch;
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs;

/// <summary>
/// A prepared text snippet (RTF or plain text) from the code table.
/// </summary>
public class TextDto
{
    [GridColumn(Name = "Text.Id")]
    public string Id { get; set; } = string.Empty;
    [GridColumn(Name = "Text.Title")]
    public string Title { get; set; } = string.Empty;
    [GridColumn(Name = "Text.Content", Format = Format.RTF)]
    public string Content { get; set; } = string.Empty;
}
