namespace miteRen.Common.DTOs;

/// <summary>
/// The code-table discount found for one item; DiscountFound tells a found zero from none.
/// </summary>
public class DiscountInfoForItemDto
{
    public string ItemCode { get; set; } = string.Empty;
    public decimal? Discount { get; set; } = 0;
    public string Description { get; set; } = string.Empty;
    public bool DiscountFound { get; set; }
}
