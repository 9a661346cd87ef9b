/*
 * A named button schema record whose Schema content is one string, with an Active flag that starts
 * false.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Shema gumbov (button schema).
/// </summary>
public class ButtonSchema : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Schema { get; set; } = string.Empty;
    public bool Active { get; set; }
}
