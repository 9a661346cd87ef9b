using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Stanje zalog skladišča
/// </summary>
public class Inventory : IEntityWithId<string>
{
    /// <summary>
    /// A fresh UUID is assigned on construction; the pair ItemCode and WarehouseCode is what ties a
    /// stock row to an item in a warehouse.
    /// </summary>
    public string Id { get; set; } = Common.Utils.GuidHelper.GetUUID();
    /// <summary>
    /// Šifra artikla
    /// </summary>
    public string ItemCode { get;  set; } = string.Empty;
    /// <summary>
    /// Šifra skladišča
    /// </summary>
    public string WarehouseCode { get;  set; } = string.Empty;
    /// <summary>
    /// Količina
    /// </summary>
    public decimal? InventoryQuantity { get; set; }
    /// <summary>
    /// Rezervirana količina - kupa
    /// </summary>
    public decimal? ReservedQuantity { get; set; }
    /// <summary>
    /// Narocena k. - kupec
    /// </summary>
    public decimal? CustomerOrderQuantity { get; set; }
    /// <summary>
    /// Narocena k. - dobavitelj
    /// </summary>
    public decimal? SupplierOrderQuantity { get; set; }
    /// <summary>
    /// Točka ponovnega naročila
    /// </summary>
    public decimal? InactiveQuantity{ get; set; }
    /// <summary>
    /// Time of the last change to this stock row; null when unknown.
    /// </summary>
    public DateTime? DateChanged { get; set; }
    /// <summary>
    /// Item - Artikel
    /// </summary>
    public Item? Item { get; set; }
}
