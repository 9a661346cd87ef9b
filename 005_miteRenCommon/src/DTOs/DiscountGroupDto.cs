namespace miteRen.Common.DTOs;

/// <summary>
/// A discount price-list group; only groups that are not special offers and are valid on the day take part.
/// </summary>
public class DiscountGroupDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool SpecialOffer { get; set; }
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
}
