using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Sestavnice kompletov
/// komponenta kompleta
/// </summary>
public class ComponentItem :IEntityWithId<string>
{
    /// <summary>
    /// Row identity only; the link between a compound item and its component is CompoundId and
    /// ComponentId, so one compound holds one row per component.
    /// </summary>
    public string Id { get; set; } = Common.Utils.GuidHelper.GetUUID();
    /// <summary>
    /// Šifra artikla komplet(ItemCode) 
    /// </summary>
    public string CompoundId { get;  set; } = string.Empty;
    /// <summary>
    /// Šifra artikla komponenta (ItemCode) 
    /// </summary>
    public string ComponentId { get;  set; } = string.Empty;
    /// <summary>
    /// Količina komponente
    /// </summary>
    public decimal Amount { get; set; }
}
