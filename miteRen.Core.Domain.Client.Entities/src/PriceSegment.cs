/*
 * A price segment with both a Guid string and an Id, each empty by default, plus an IsDefault
 * flag.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Cenovni segment (price segment).
/// </summary>
public class PriceSegment : IEntityWithId<string>
{
    public string Guid { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool IsDefault { get; set; }
}
