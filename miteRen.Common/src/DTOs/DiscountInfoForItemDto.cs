namespace miteRen.Common.DTOs;

/// <summary>
/// The code-table discount found for one item; DiscountFound stays false when no discount row matched.
/// </summary>
public class DiscountInfoForItemDto
{
    public string ItemCode { get; set; } = string.Empty;
    public decimal? Discount { get; set; }
    public string Description { get; set; } = string.Empty;
    public bool DiscountFound { get; set; }
}
