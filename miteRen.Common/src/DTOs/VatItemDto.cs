namespace miteRen.Common.DTOs;

/// <summary>
/// A VAT class (for example "N", "R1", "R2") with its rates over time.
/// </summary>
public class VatItemDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public List<VatItemRateDto> VatRates { get; set; } = new List<VatItemRateDto>();
}
