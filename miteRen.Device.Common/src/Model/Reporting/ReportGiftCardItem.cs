/*
 * Adds an item code to the ReportBaseItem fields for gift-card report lines, tagged as items
 * category 100, code 103.
 */
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportGiftCardItem : ReportBaseItem
{
    /// <summary>
    /// Šifra
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "103", LabelLocalizerField = "ReportItemLabels.Id", DescriptionLocalizerField = "ReportItemDesctriptions.Id", CaptionLocalizerField = "Šifra")]
    public string ItemCode { get; set; } = string.Empty;
}
