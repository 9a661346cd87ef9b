namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// One warehouse's stock of an item, as the inventory-by-warehouse dialog lists it.
/// </summary>
public class InventoryByWarehouseModel
{
    public string WarehouseCode { get; set; } = string.Empty;
    public string WarehouseName { get; set; } = string.Empty;
    public decimal? InventoryQuantity { get; set; }
}
