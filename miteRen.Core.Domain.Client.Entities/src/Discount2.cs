using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Popust po popustni skupini partnerja in artikla (discount by groups).
/// </summary>
public class Discount2 : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string DiscountLegalPerson { get; set; } = string.Empty;
    public string DiscountItem { get; set; } = string.Empty;
    public DateTime? DateFrom { get; set; }
    public decimal ThresholdQuantity { get; set; }
    public decimal? DiscountPercent { get; set; }
}
