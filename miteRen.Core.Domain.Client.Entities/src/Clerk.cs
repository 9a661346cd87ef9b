/*
 * A clerk record with a string Id and a Name, both starting empty.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Komercialist (clerk).
/// </summary>
public class Clerk : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
