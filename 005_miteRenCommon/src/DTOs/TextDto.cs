using miteRen.Common.Attributes.CodeTableSearch;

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
    [GridColumn(Name = "Text.Content")]
    public string Content { get; set; } = string.Empty;
}
