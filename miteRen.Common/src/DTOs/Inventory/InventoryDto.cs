namespace miteRen.Common.DTOs.Inventory;

/// <summary>
/// Stock of one item in one warehouse.
/// </summary>
public class InventoryDto
{
    public string ItemCode { get; set; } = string.Empty;
    public string WarehouseCode { get; set; } = string.Empty;
    public WarehouseDto? Warehouse { get; set; }
    public decimal? InventoryQuantity { get; set; }
    public DateTime? DateChanged { get; set; }
}
