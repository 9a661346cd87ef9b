namespace miteRen.Common.DTOs;

/// <summary>
/// A special offer on one item: its discount, the price from the offer's price segment and the
/// offer group's rules for combining it with the customer's price list.
/// </summary>
public class SpecialOfferDiscountInfoForItemDto
{
    public string ItemCode { get; set; } = string.Empty;
    public decimal? Discount { get; set; } = 0;
    public string Description { get; set; } = string.Empty;
    public bool DiableManualItemDiscount { get; set; }
    public bool IgnoreIfNormalPriceIsBetter { get; set; }
    public bool PriceFromLegalPersonPricelistIsValid { get; set; }
    public bool DiscountFromLegalPersonPricelistIsValid { get; set; }
    public string PriceSegmentId { get; set; } = string.Empty;
    public PriceInfoForItemDto? PriceInfo { get; set; }
}
