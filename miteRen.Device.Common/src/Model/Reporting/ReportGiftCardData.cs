/*
 * Holds the data for a gift-card report: header fields, one issuer, a list of gift-card items and
 * a list of payments, all settable by callers and starting empty rather than null. Many properties
 * carry ReportItemFieldMetadata, which pairs a category id with a code id and localizer keys. The
 * object- and list-valued properties use an empty code id under their own categories: 100 for
 * Items, 320 for Issuer and 330 for Payments. Id and CashierName carry no metadata.
 */
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportGiftCardData : ReportBaseData<ReportGiftCardItem>
{
    public string Id { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "001", LabelLocalizerField = "ReportItemLabels.BuisnessPremiseId",
        DescriptionLocalizerField = "ReportItemDesctriptions.BuisnessPremiseId")]
    public string BusinessPremiseId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "110")]
    public string RegisterEntryNumber { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "002", LabelLocalizerField = "ReportItemLabels.CashierId",
        DescriptionLocalizerField = "ReportItemDesctriptions.CashierId")]
    public string CashierId { get; set; } = string.Empty;

    public string CashierName { get; set; } = string.Empty;

    /// <summary>
    /// Nullable, so an unset total stays null rather than showing 0. It is shown with the N,NN0.00
    /// default format.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "015", LabelLocalizerField = "ReportItemLabels.TotalPayment",
        DescriptionLocalizerField = "ReportItemDesctriptions.TotalPayment", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? TotalPayment { get; set; }

    [ReportItemFieldMetadata(CategoryId = "320", CodeId = "", LabelLocalizerField = "ReportItemLabels.Issuer.Issuer",
        DescriptionLocalizerField = "ReportItemDesctriptions.Issuer.Issuer")]
    public ReportDocumentIssuer Issuer { get; set; } = new ReportDocumentIssuer();

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "", DescriptionLocalizerField = "ReportItemLabels.Items",
        LabelLocalizerField = "ReportItemLabels.Items")]
    public override ReportDataList<ReportGiftCardItem> Items { get; set; } = new ReportDataList<ReportGiftCardItem>();

    [ReportItemFieldMetadata(CategoryId = "330", CodeId = "", LabelLocalizerField = "ReportItemLabels.Payments.Payments",
        DescriptionLocalizerField = "ReportItemDesctriptions.Payments.Payments")]
    public ReportDataList<ReportInvoicePayments> Payments { get; set; } = new ReportDataList<ReportInvoicePayments>();

    /// <summary>
    /// Overrides the base's PrintTime to true, as the inventory and invoice data also do.
    /// </summary>
    public override bool PrintTime => true;
}
