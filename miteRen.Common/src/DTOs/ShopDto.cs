/*
 * Shop row whose columns are labelled for grid display through GridColumn; IdName builds the text
 * used to show a shop.
 */
using miteRen.Common.Attributes.CodeTableSearch;

namespace miteRen.Common.DTOs;

/// <summary>
/// A delivery shop (site) of a legal person.
/// </summary>
public class ShopDto
{
    [GridColumn(Name = "Shop.Id")]
    public string Id { get; set; } = string.Empty;
    [GridColumn(Name = "Shop.LegalPersonId")]
    public string LegalPersonId { get; set; } = string.Empty;
    [GridColumn(Name = "Shop.Name1")]
    public string Name1 { get; set; } = string.Empty;
    [GridColumn(Name = "Shop.Name2")]
    public string Name2 { get; set; } = string.Empty;
    [GridColumn(Name = "Shop.Address")]
    public string Address { get; set; } = string.Empty;
    [GridColumn(Name = "Shop.PostNumber")]
    public string PostNumber { get; set; } = string.Empty;

    /// <summary>
    /// With Id S1 and Name1 "Main", the result is "(S1) Main"; with an empty Id it is just "Main".
    /// Trim strips only the ends, so spaces inside Name1 stay.
    /// </summary>
    public string IdName => string.IsNullOrEmpty(Id) ? Name1.Trim() : $"({Id}) {Name1}".Trim();
}
