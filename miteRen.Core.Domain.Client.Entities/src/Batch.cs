using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Zaloge
/// </summary>
public class Batch : IEntityWithId<string>
{
    /// <summary>
    /// A fresh UUID is assigned on construction, so a new batch never shares an Id unless one is
    /// set.
    /// </summary>
    public string Id { get; set; } = GuidHelper.GetUUID();
    /// <summary>
    /// Artikel
    /// </summary>
    public string ItemCode { get; set; } = string.Empty;
    /// <summary>
    /// Količina
    /// </summary>
    public decimal Amount { get; set; }
    /// <summary>
    /// Vrednost
    /// </summary>
    public string Value { get; set; } = string.Empty;
    /// <summary>
    /// Datum veljavnosti
    /// </summary>
    public DateTime? Date { get; set; }
    /// <summary>
    /// Šifra poslovnega partnerja zadnje prevzemnice
    /// </summary>
    public string LegalPersonId { get;  set; } = string.Empty;
    /// <summary>
    /// Navigation to the partner named by LegalPersonId; null when not loaded.
    /// </summary>
    public LegalPerson? LegalPerson { get; set; }
    /// <summary>
    /// Šifra skladišča zalog
    /// </summary>
    public string WarehouseId { get; set; } = string.Empty;
}
