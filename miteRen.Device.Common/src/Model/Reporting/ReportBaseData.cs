/*
 * Forms the document-level part of a report: header and footer texts, company, customer, discount
 * and tax lists, the issue date, and a typed item list that each derived class supplies. Most
 * properties carry ReportItemFieldMetadata with a category, a code and localizer keys.
 * CalculateSummary adds one total per summarized item property to SummaryItem, and the return-fee
 * members total ReturnFee times Quantity over Items.
 */
using miteRen.Device.Common.DataAnnotations;
using miteRen.Common.Extensions;
using miteRen.Common;
using System.Reflection;

namespace miteRen.Device.Common.Model.Reporting;

/// <summary>
/// T must derive from ReportBaseItem, which lets the return-fee totals read ReturnFee and Quantity
/// from each item.
/// </summary>
public abstract class ReportBaseData<T> where T : ReportBaseItem
{
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "009", LabelLocalizerField = "ReportItemLabels.HeaderDescription", DescriptionLocalizerField = "ReportItemDesctriptions.HeaderDescription")]
    public string HeaderDescription { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "", LabelLocalizerField = "ReportItemLabels.Company.Company", DescriptionLocalizerField = "ReportItemDesctriptions.Company.Company")]
    public ReportCompany Company { get; set; } = new ReportCompany();

    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "", LabelLocalizerField = "ReportItemLabels.Customers.Customer", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.Customer")]
    public ReportCustomer Customer { get; set; } = new ReportCustomer();

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "003", LabelLocalizerField = "ReportItemLabels.CustomerId", DescriptionLocalizerField = "ReportItemDesctriptions.CustomerId")]
    public string CustomerId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "008", LabelLocalizerField = "ReportItemLabels.FooterDescription", DescriptionLocalizerField = "ReportItemDesctriptions.FooterDescription")]
    public string FooterDescription { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "300", CodeId = "", LabelLocalizerField = "ReportItemLabels.Discounts.Discount", DescriptionLocalizerField = "ReportItemDesctriptions.Discounts.Discount")]
    public ReportDataList<ReportDocumentDiscount> Discounts { get; set; } = new ReportDataList<ReportDocumentDiscount>();

    [ReportItemFieldMetadata(CategoryId = "310", CodeId = "", LabelLocalizerField = "ReportItemLabels.Taxes.Taxes", DescriptionLocalizerField = "ReportItemDesctriptions.Taxes.Taxes")]
    public ReportDataList<ReportDocumentTax> Taxes { get; set; } = new ReportDataList<ReportDocumentTax>();

    [ReportItemFieldMetadata(CategoryId = "311", CodeId = "", LabelLocalizerField = "ReportItemLabels.Taxes.ReverseTaxes", DescriptionLocalizerField = "ReportItemDesctriptions.Taxes.ReverseTaxes")]
    public ReportDataList<ReportDocumentTax> ReverseTaxes { get; set; } = new ReportDataList<ReportDocumentTax>();

    public ReportDataList<SummaryItem> SummaryItem { get; set; } = new ReportDataList<SummaryItem>();
    /// <summary>
    /// A null IssueDateTime falls back to DateTime.MinValue, so a date is still formatted rather
    /// than an empty text. DocumentDate, DocumentDateTime and IssueDateTime share label keys but
    /// use codes 040, 041 and 011.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "040", LabelLocalizerField = "ReportItemLabels.IssueDateTime", DescriptionLocalizerField = "ReportItemDesctriptions.IssueDateTime")]
    public string DocumentDate => IssueDateTime.GetValueOrDefault().ToShortDateStringSlo();

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "041", LabelLocalizerField = "ReportItemLabels.IssueDateTime", DescriptionLocalizerField = "ReportItemDesctriptions.IssueDateTime")]
    public string DocumentDateTime => IssueDateTime.GetValueOrDefault().ToLongDateStringSlo();

    public ReportDataList<SummaryItem> CalculateSummary()
    {
        // Attributes are matched by type name only, so any attribute class named
        // SummarizeAttribute counts, whatever its namespace; the candidate properties come from T.
        var summaryFields = (from f in typeof(T).GetProperties()
                             where f.GetCustomAttributes().Any(s => s.GetType().Name.Equals("SummarizeAttribute"))
                             select new SummaryItem() { Id = f.Name }).ToList();

        foreach (var item in summaryFields)
        {
            // Each property is looked up again on the item's runtime type, so derived item types
            // work. A decimal, or a decimal? that has a value, is rounded by RoundTo2 before it is
            // added; null, a missing property or another type adds 0.
            item.Value = Items.Sum(s =>
                {
                    var prop = s.GetType().GetProperty(item.Id);
                    if (prop != null)
                    {
                        var o = prop.GetValue(s);
                        if (o is decimal data)
                            return data.RoundTo2();
                    }

                    return 0;
                });

            // SummaryItem is not cleared first, so a second call appends a second set of totals.
            SummaryItem.Add(item);
        }

        return SummaryItem;
    }

    /// <summary>
    /// A product is null when ReturnFee or Quantity is null, and Sum skips nulls. A fee of 0.10
    /// with a quantity of 3 gives 0.30 and makes this true; items with no fee leave it false.
    /// </summary>
    public bool HasReturnFees => Items.Sum(s => s.ReturnFee * s.Quantity).GetValueOrDefault() != 0;

    [ReportItemFieldMetadata(CategoryId = "415", CodeId = "", LabelLocalizerField = "ReportItemLabels.ReturnFee.Total", DescriptionLocalizerField = "ReportItemDesctriptions.ReturnFee.Total")]
    public string TotalReturnFees => Items.Sum(s => s.ReturnFee * s.Quantity).GetValueOrDefault().ToString("n2");

    public int ReportType { get; set; }
    public abstract bool PrintTime { get; }
    public abstract ReportDataList<T> Items { get; set; }

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "005", LabelLocalizerField = "ReportItemLabels.DiscountPercent", DescriptionLocalizerField = "ReportItemDesctriptions.DiscountPercent")]
    public decimal? DiscountPercent { get; set; }

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "011", LabelLocalizerField = "ReportItemLabels.IssueDateTime", DescriptionLocalizerField = "ReportItemDesctriptions.IssueDateTime")]
    public DateTime? IssueDateTime { get; set; }
}
