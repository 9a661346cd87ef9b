using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Dodatna EAN koda artikla: Code is the item code, CodeEAN the bar code.
/// </summary>
public class EANCode : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public string CodeEAN { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
}
