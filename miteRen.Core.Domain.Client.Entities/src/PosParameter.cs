using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Parameter of this POS device, stored in the local database; null scope codes mark a shared row.
/// </summary>
public class PosParameter : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Value { get; set; }
    public string? CompanyId { get; set; }
    public string? BuisnessPremiseId { get; set; }
    public string? ElectronicDeviceId { get; set; }
}
