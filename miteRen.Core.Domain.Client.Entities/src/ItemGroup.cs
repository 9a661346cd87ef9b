/*
 * An item group record; a new instance starts Active and not Deleted, unless both are set
 * otherwise.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Skupina artiklov (item group).
/// </summary>
public class ItemGroup : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool Active { get; set; } = true;
    public bool Deleted { get; set; }
}
