namespace miteRen.Common.DTOs;

/// <summary>
/// An EAN code of an item, with the quantity one scan of it stands for.
/// </summary>
public class EANCodeDto
{
    public string Id { get; set; } = string.Empty;
    public string ItemCode { get; set; } = string.Empty;
    public string EANCode { get; set; } = string.Empty;
    public decimal? Quantity { get; set; }
}
