namespace miteRen.Common.DTOs;

/// <summary>
/// A discount row of the second discount mode: a legal person's discount group against an item's discount group.
/// </summary>
public class Discount2Dto
{
    public string Id { get; set; } = string.Empty;
    public string DiscountLegalPerson { get; set; } = string.Empty;
    public string DiscountItem { get; set; } = string.Empty;
    public decimal? ThresholdQuantity { get; set; }
    public DateTime? DateFrom { get; set; }
    public decimal? DiscountPercent { get; set; }
}
