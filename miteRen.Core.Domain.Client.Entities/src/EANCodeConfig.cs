using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Layout of a weighed or priced barcode: where the item code and the quantity sit inside the code.
/// Indexes are zero-based character positions.
/// </summary>
public class EANCodeConfig : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Naziv
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Tip BarCode
    /// </summary>
    public EANCodeType Type { get; set; }
    /// <summary>
    /// Prefix segment
    /// </summary>
    public int Prefix { get; set; }
    /// <summary>
    /// StartIndex
    /// </summary>
    public int ItemIdStartIndex { get; set; } = 3;
    /// <summary>
    /// Length
    /// </summary>
    public int ItemIdLength { get; set; } = 6;
    /// <summary>
    /// StartIndex
    /// </summary>
    public int QuantityStartIndex { get; set; }= 9;
    /// <summary>
    /// Length
    /// </summary>
    public int QuantityLength { get; set; }= 5;

    /// <summary>
    /// The scale department segment defaults to index 0 and length 0, i.e. no segment unless
    /// configured.
    /// </summary>
    public int ScaleDepartmentIdStartIndex { get; set; }
    public int ScaleDepartmentIdLength { get; set; }
}
