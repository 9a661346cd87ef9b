/*
 * Links an item, by ItemId, to its GroupId, BrandGroupId and SuperGroupId; each link row has its
 * own string Id.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Popustne skupine artikla (item discount groups).
/// </summary>
public class ItemDiscount : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string ItemId { get; set; } = string.Empty;
    public string GroupId { get; set; } = string.Empty;
    public string BrandGroupId { get; set; } = string.Empty;
    public string SuperGroupId { get; set; } = string.Empty;
}
