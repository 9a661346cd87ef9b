namespace miteRen.Common.DTOs;

/// <summary>
/// One component of a compound item and the amount of it the compound holds.
/// </summary>
public class ComponentItemDto
{
    public string CompoundId { get; set; } = string.Empty;
    public string CompoundName { get; set; } = string.Empty;
    public string ComponentId { get; set; } = string.Empty;
    public string ComponentName { get; set; } = string.Empty;
    public decimal Amount { get; set; }
}
