/*
 * Stock level per item id, and a list of such levels together with a Total count.
 */
namespace miteRen.Common.DTOs.Inventory;

public class ItemInventoryDto
{
    public string Id { get; set; } = string.Empty;
    public decimal Inventory { get; set; }
}

public class LiveInventoryDto
{
    public List<ItemInventoryDto> Inventories { get; set; } = [];
    public int Total { get; set; }
}
