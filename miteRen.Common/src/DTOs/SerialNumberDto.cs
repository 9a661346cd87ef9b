using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs;

/// <summary>
/// A serial number of an item and the document it was last booked on. Used marks a serial number
/// already taken on the current document.
/// </summary>
public class SerialNumberDto
{
    public string Id { get; set; } = string.Empty;
    public string ItemCode { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public string LegalPersonId { get; set; } = string.Empty;
    public string LegalPersonName { get; set; } = string.Empty;
    public DateTime? Date { get; set; }
    public string DocumentId { get; set; } = string.Empty;
    public SerialNumberDocumentType DocumentType { get; set; }
    public string LocalizedDocumentType { get; set; } = string.Empty;
    public string WarehouseId { get; set; } = string.Empty;
    public bool Used { get; set; }

    public string FormattedDate => Date == null || Date == default(DateTime) ? "" : Date.GetValueOrDefault().ToString("dd.MM.yyyy");
}
