namespace miteRen.Common.DTOs;

/// <summary>
/// A VAT rate valid from StartDate on.
/// </summary>
public class VatItemRateDto
{
    public string Id { get; set; } = string.Empty;
    public string VatItemId { get; set; } = string.Empty;
    public decimal? Rate { get; set; }
    public DateTime? StartDate { get; set; }
}
