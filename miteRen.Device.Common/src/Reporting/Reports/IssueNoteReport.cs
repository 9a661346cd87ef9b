/*
 * Renders an issue note on the standard invoice layout, feeding the base report only the items
 * marked for the issue note. It also overrides the title and disables fiscalization, discount, tax
 * and payment output.
 */
using System.Data;
using DevExpress.XtraReports.UI;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Device.Common.Reporting.Reports;

public class IssueNoteReport : InvoiceReport
{
    public IssueNoteReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, PosReportModel model, ReportInvoiceData data, Country country)
        : base(posReportProvider, localizerFactory, model, FilterIssueNoteItems(data), country)
    {

    }

    /// <summary>
    /// Evaluated as the base constructor argument, so filtering completes before the invoice report
    /// reads the data.
    /// </summary>
    private static ReportInvoiceData FilterIssueNoteItems(ReportInvoiceData data)
    {
        var result = data;
        var filteredData = new ReportDataList<ReportInvoiceItem>();
        foreach (var item in data.Items.Where(item => item.PrintOnIssueNote))
        {
            filteredData.Add(item);
        }
        // The list is assigned onto the passed object rather than a copy, so the caller sees the
        // filtered items too; if no item is flagged, Items becomes empty.
        result.Items = filteredData;
        return data;
    }

    protected override string GetDocumentTitle(string documentNumberExpression)
    {
        return Localizer.GetReportIssueNoteTitle(documentNumberExpression);
    }

    protected override bool DisplayFiscalizationData => false;

    protected override bool ShouldDisplayDiscountSection(PosReportModel model) => false;

    public override void BuildDiscounts(bool VATLiable)
    {

    }

    public override void BuildTaxes()
    {

    }

    /// <summary>
    /// This empty body and the two builders above it replace the base implementations, so those
    /// section builders are not run.
    /// </summary>
    public override void BuildPayments(ReportInvoiceData data, bool displayFreeItemsSeperately, List<ReportInvoiceItem> freeItems)
    {
    }

}
