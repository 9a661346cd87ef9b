namespace miteRen.Common.DTOs;

/// <summary>
/// The special-offer discount found for one item, with the rules of its discount group and the
/// price from the group's price segment.
/// </summary>
public class SpecialOfferDiscountInfoForItemDto
{
    public string ItemCode { get; set; } = string.Empty;
    public decimal? Discount { get; set; }
    public string Description { get; set; } = string.Empty;
    public bool DiableManualItemDiscount { get; set; }
    public bool IgnoreIfNormalPriceIsBetter { get; set; }
    public bool PriceFromLegalPersonPricelistIsValid { get; set; }
    public bool DiscountFromLegalPersonPricelistIsValid { get; set; }
    public string PriceSegmentId { get; set; } = string.Empty;
    public PriceInfoForItemDto? PriceInfo { get; set; }
}
