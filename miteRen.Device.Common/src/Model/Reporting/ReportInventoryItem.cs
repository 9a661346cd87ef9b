/*
 * Describes one inventory line: item id, name, three decimal quantities and a unit, each tagged
 * under category 900 with codes 901 to 906.
 */
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportInventoryItem : ReportBaseItem
{
    [ReportItemFieldMetadata(CategoryId = "900", CodeId = "901", LabelLocalizerField = "ReportItemLabels.ItemId", DescriptionLocalizerField = "ReportItemDesctriptions.ItemId")]
    public string ItemId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "900", CodeId = "902", LabelLocalizerField = "ReportItemLabels.Name", DescriptionLocalizerField = "ReportItemDesctriptions.Name")]
    public string ItemName { get; set; } = string.Empty;

    /// <summary>
    /// Carries the Summarize attribute, as NetWeight and GrossWeight do. The string fields do not.
    /// Unset decimals default to 0 rather than null.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "900", CodeId = "903", LabelLocalizerField = "ReportItemLabels.Amount", DescriptionLocalizerField = "ReportItemDesctriptions.Amount")]
    [Summarize]
    public decimal Amount { get; set; }

    [ReportItemFieldMetadata(CategoryId = "900", CodeId = "904", LabelLocalizerField = "ReportItemLabels.NetWeight", DescriptionLocalizerField = "ReportItemDesctriptions.NetWeight")]
    [Summarize]
    public decimal NetWeight { get; set; }

    [ReportItemFieldMetadata(CategoryId = "900", CodeId = "905", LabelLocalizerField = "ReportItemLabels.GrossWeight", DescriptionLocalizerField = "ReportItemDesctriptions.GrossWeight")]
    [Summarize]
    public decimal GrossWeight { get; set; }

    /// <summary>
    /// Defaults to an empty string like the other strings, so it is null only if a caller assigns
    /// null.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "900", CodeId = "906", LabelLocalizerField = "ReportItemLabels.Unit", DescriptionLocalizerField = "ReportItemDesctriptions.Unit")]
    public string Unit { get; set; } = string.Empty;
}
