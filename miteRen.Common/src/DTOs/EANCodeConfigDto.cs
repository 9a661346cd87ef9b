using System.Xml.Serialization;
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs;

/// <summary>
/// Describes the fixed positions inside a scanned code; the defaults put the item ID at 3..8 and
/// the quantity at 9..13.
/// </summary>
public class EANCodeConfigDto
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public EANCodeType Type { get; set; }

    /// <summary>
    /// Prefix that marks a code as belonging to this layout.
    /// </summary>
    public int Prefix { get; set; } = 0;

    public int ItemIdStartIndex { get; set; } = 3;

    public int ItemIdLength { get; set; } = 6;

    public int QuantityStartIndex { get; set; } = 9;

    public int QuantityLength { get; set; } = 5;

    /// <summary>
    /// A length of 0 means the code holds no scale department field.
    /// </summary>
    public int ScaleDepartmentIdStartIndex { get; set; } = 0;

    public int ScaleDepartmentIdLength { get; set; } = 0;

    /// <summary>
    /// Gets the total length of the EAN code based on the maximum value of 2, and the computed lengths of the item ID,
    /// quantity, and scale department.
    /// </summary>
    /// <remarks>The total length is calculated as the largest value among 2 and the computed lengths derived
    /// from the start index plus length for item ID, quantity, and scale department.</remarks>
    public int TotalLenght
    {
        get
        {
            // Uses the furthest field end with a floor of 2; with the defaults this gives max(9,
            // 14, 0) = 14.
            return Math.Max(2,
                Math.Max(Math.Max(ItemIdStartIndex + ItemIdLength, QuantityStartIndex + QuantityLength),
                    ScaleDepartmentIdStartIndex + ScaleDepartmentIdLength));
        }
    }

}
