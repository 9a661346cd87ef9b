/*
 * Cost center record whose code, name, second cost center and general ledger id carry grid-column
 * labels, plus a computed IdName display string.
 */
using miteRen.Common.Attributes.CodeTableSearch;


namespace miteRen.Common.DTOs;

public class CostCenterDto
{
    /// <summary>
    /// Cross attribute IdName
    /// </summary>
    public string IdName => string.IsNullOrEmpty(this.Id) ? Name.Trim() : ($"({this.Id}) {this.Name}").Trim();

    /// <summary>
    /// IdName uses this value. When Id is empty, IdName is the trimmed Name. Otherwise Id "10" and
    /// Name "Sales" give "(10) Sales".
    /// </summary>
    [GridColumn(Name = "CostCenter.Code")] public string Id { get; set; } = string.Empty;

    [GridColumn(Name = "CostCenter.Name")] public string Name { get; set; } = string.Empty;

    [GridColumn(Name = "CostCenter.CostCenter2")]
    public string CostCenter2 { get; set; } = string.Empty;

    [GridColumn(Name = "CostCenter.GeneralLedgerId")]
    public string GeneralLedgerId { get; set; } = string.Empty;

}
