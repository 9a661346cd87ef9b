/*
 * An analytic record: a string Id and a Name, both empty by default.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Analitika (analytic).
/// </summary>
public class Analytic : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
