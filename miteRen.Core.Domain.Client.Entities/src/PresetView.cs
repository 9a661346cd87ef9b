/*
 * A saved view record: a Name with the view kept as one Preset string.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Shranjen pogled (preset view).
/// </summary>
public class PresetView : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Preset { get; set; } = string.Empty;
}
