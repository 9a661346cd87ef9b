/*
 * A price list head with optional start and end dates, a DiscountsToZero flag, and its items,
 * which start as an empty list.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Cenik (price list) with its items.
/// </summary>
public class PriceList : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool DiscountsToZero { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public List<PriceListItem> Items { get; set; } = [];
}
