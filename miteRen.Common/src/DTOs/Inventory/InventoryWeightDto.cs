namespace miteRen.Common.DTOs.Inventory;

/// <summary>
/// Stock of one item with its net and gross weight, for the inventory weight report.
/// </summary>
public class InventoryWeightDto
{
    public string ItemId { get; set; } = string.Empty;
    public string ItemName { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public decimal NetWeight { get; set; }
    public decimal GrossWeight { get; set; }
    public string Unit { get; set; } = string.Empty;
}
