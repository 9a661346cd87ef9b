namespace miteRen.Common.DTOs;

/// <summary>
/// One EAN barcode of an item and the quantity one scan stands for.
/// </summary>
public class EANCodeDto
{
    public string Id { get; set; } = string.Empty;
    public string ItemCode { get; set; } = string.Empty;
    public string EANCode { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
}
