/*
 * Cost unit record whose code and name carry grid-column labels. IdName gives "(Id) Name",
 * trimmed, or only the trimmed Name when Id is empty.
 */
using miteRen.Common.Attributes.CodeTableSearch;


namespace miteRen.Common.DTOs;

public class CostUnitDto
{
    /// <summary>
    /// Cross attribute IdName
    /// </summary>
    public string IdName => string.IsNullOrEmpty(this.Id) ? Name.Trim() : ($"({this.Id}) {this.Name}").Trim();
    [GridColumn(Name = "CostUnit.Code")]
    public string Id { get; set; } = string.Empty;

    [GridColumn(Name = "CostUnit.Name")]
    public string Name { get; set; } = string.Empty;
}
