using miteRen.Common.Attributes.CodeTableSearch;

namespace miteRen.Common.DTOs;

/// <summary>
/// A stored text that can be put on a document.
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
