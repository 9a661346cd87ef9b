/*
 * The head of a discount group: a SpecialOffer flag, an optional DateFrom and DateTo, switches for
 * manual item discounts, for better normal prices and for legal-person pricelist prices and
 * discounts, and a PriceSegmentId. Either date may be null independently.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Skupina popustov (discount group head).
/// </summary>
public class DiscountGroup : IEntityWithId<string>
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
