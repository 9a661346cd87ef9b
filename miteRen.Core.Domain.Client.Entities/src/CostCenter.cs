/*
 * A cost center record with a Name, CostCenter2 and GeneralLedgerId, all strings defaulting to
 * empty rather than null.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Stroškovno mesto (cost center).
/// </summary>
public class CostCenter : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string CostCenter2 { get; set; } = string.Empty;
    public string GeneralLedgerId { get; set; } = string.Empty;
}
