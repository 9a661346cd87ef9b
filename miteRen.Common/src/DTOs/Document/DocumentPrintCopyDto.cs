namespace miteRen.Common.DTOs.Document;

/// <summary>
/// One printed copy of a document; DocumentId is the invoice or delivery note it belongs to.
/// </summary>
public class DocumentPrintCopyDto
{
    public string Id { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public int? CopyNumber { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string DocumentId { get; set; } = string.Empty;
}
