namespace miteRen.Common.DTOs;

/// <summary>
/// A discount group that customers can belong to.
/// </summary>
public class LegalPersonDiscountGroupDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
