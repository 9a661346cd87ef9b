namespace miteRen.Common.DTOs;

/// <summary>
/// A discount price-list group; only groups that are not special offers and are valid on the day
/// take part in normal discounts.
/// </summary>
public class DiscountGroupDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool SpecialOffer { get; set; }
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
    public bool DiableManualItemDiscount { get; set; }
    public bool IgrnoreIfNormalPriceIsBetter { get; set; }
    public bool PriceFromLegalPersonPricelistIsValid { get; set; }
    public bool DiscountFromLegalPersonPricelistIsValid { get; set; }
    public string PriceSegmentId { get; set; } = string.Empty;
}
