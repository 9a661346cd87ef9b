using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs;

/// <summary>
/// One serial number of an item and the document and customer it went out with; Used, the
/// customer's name and the localized document type are filled in by the local lookup.
/// </summary>
public class SerialNumberDto
{
    public string Id { get; set; } = string.Empty;
    public string ItemCode { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public string LegalPersonId { get; set; } = string.Empty;
    public string LegalPersonName { get; set; } = string.Empty;
    public DateTime? Date { get; set; }
    public string FormattedDate => Date.HasValue ? Date.Value.ToString("d") : string.Empty;
    public string DocumentId { get; set; } = string.Empty;
    public SerialNumberDocumentType DocumentType { get; set; }
    public string LocalizedDocumentType { get; set; } = string.Empty;
    public string WarehouseId { get; set; } = string.Empty;
    public bool Used { get; set; }
}
