/*
 * Holds inventory report data: it overrides only the Items list, placing it under category 900,
 * and forces PrintTime to true.
 */
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportInventoryData : ReportBaseData<ReportInventoryItem>
{
    [ReportItemFieldMetadata(CategoryId = "900", CodeId = "", DescriptionLocalizerField = "ReportItemLabels.Inventories",
        LabelLocalizerField = "ReportItemLabels.Inventories")]
    public override ReportDataList<ReportInventoryItem> Items { get; set; } = new ReportDataList<ReportInventoryItem>();

    public override bool PrintTime => true;
}
