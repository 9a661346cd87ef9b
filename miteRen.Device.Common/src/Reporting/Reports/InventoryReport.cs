/*
 * Lays out an inventory-with-weight report whose language is fixed to Slovenian whatever country
 * is passed. The inventory data is wrapped in a one-element Inventories list. A titled header, an
 * item detail, an empty spacer and a page footer are then added in that order.
 */
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Device.Common.Extensions;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using Report = miteRen.Common.Enumerations.Report;

namespace miteRen.Device.Common.Reporting.Reports;

public class InventoryReport : BaseReport<ReportInventoryData, ReportInventoryItem, ReportInventoryData>
{
    protected override ReportInventoryData Data { get; set; }

    public InventoryReport(IPosReportProvider posReportProvider,
    IZenmerexStringLocalizerFactory localizerFactory,
    Country country,
    ReportModel model,
    ReportInventoryData inventories) : base(posReportProvider,
        localizerFactory,
        model, country,
        Report.Language.Slovenian)
    {
        Data = inventories;

        // The one-element list gives the report a single record, and its Items member feeds the
        // detail below.
        var inventoryWeightSource = new ReportInventoryWeightSource
        {
            Inventories = [inventories]
        };

        DataSource = inventoryWeightSource;
        DataMember = nameof(inventoryWeightSource.Inventories);

        var header = AddReportHeader();
        // The title is an expression: literal text joined with the #409# token in parentheses,
        // followed by #410#. It is assigned before BuildHeader is called.
        header.DocumentTitle = "'ZALOGA S TEŽO V SKLADIŠČU (' + #409# + ') ' + #410#";
        header.BuildHeader(model, inventories);

        var detailReport = new BaseReportDetail<ReportInventoryData, ReportInventoryItem>(this, "Items", DataSource,
            "Items", DataMember, Font, Padding, CharCount, CharWidth, CharHeight, PageWidth, inventories, DashedLine,
            BoldText, false, true);
        detailReport.BuildItemsReportDetail(model, inventories);

        this.AddEmptyDetail();

        this.AddPageFooter();
    }
}
