/*
 * Lays out a roll-paper receipt for one gift card. The card data is wrapped in a one-element
 * GiftCards list, so the report binds to a single record. A header, the item list, an empty
 * spacer, a FURS detail band and the payment section are then added in that order. Nested detail
 * reports are ordered by their Level values: items 1, payment header 8, payment rows 9 and footer
 * 10. Amount labels share one right-aligned 14-character slot at the end of the line.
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

namespace miteRen.Device.Common.Reporting.Reports;

public class GiftCardReport : BaseReport<ReportGiftCardData, ReportGiftCardItem, ReportGiftCardData>
{
    protected override ReportGiftCardData Data { get; set; }
    public GiftCardReport(
        IPosReportProvider posReportProvider,
        IZenmerexStringLocalizerFactory localizerFactory,
        PosReportModel model,
        ReportGiftCardData data,
        Country country) :
        base(
            posReportProvider,
            localizerFactory,
            model,
            country,
            country.GetLanguage(),
            model.DashedLine, model.BoldText, model.DisplayFreeItemsSeparately)
    {
        DashedLine = model.DashedLine;
        BoldText = model.BoldText;
        Data = data;
        // Wrapping the single card in a one-element list gives the report exactly one record, and
        // the Items and Payments members resolve against that card.
        var singleGiftCardDataSource = new ReportGiftCardDataSource
        {
            GiftCards = [data]
        };
        DataSource = singleGiftCardDataSource;
        DataMember = nameof(singleGiftCardDataSource.GiftCards);
        Name = model.ReportName;
        // Custom paper kind with RollPaper lets the page length follow the content; sizes below
        // are in tenths of a millimetre, with zero padding at 96 DPI.
        PaperKind = DXPaperKind.Custom;
        RollPaper = true;
        ReportUnit = ReportUnit.TenthsOfAMillimeter;
        Landscape = false;
        Padding = new PaddingInfo(0, 0, 0, 0, 96F);
        AddReportHeader()
            .BuildHeader(model, data);
        var reportData = AddDetailReport("Items");
        var reportDetail = reportData.detailReport;
        // The item header/footer band is added only when separator lines or item captions are
        // requested.
        if (model.ItemSeperatorLine || model.PrintItemCaptions)
        {
            reportDetail.AddDetailReportHeaderFooter(model);
        }
        reportData.detailBand.BuildItems<ReportGiftCardData, ReportGiftCardItem>(model);
        // Level 1 orders the item list ahead of the payment detail reports at levels 8 to 10.
        reportDetail.Level = 1;

        this.AddEmptyDetail();

        // The callback rebinds this band to the same one-card list, so its FURS detail prints
        // once.
        AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = nameof(singleGiftCardDataSource.GiftCards);
        }, null, "DetailReportFURS", "FURSDetail");
        BuildPayments(data);

    }

    /// <summary>
    /// Adds three detail reports: a totals header, one row per payment and a footer with an empty
    /// row. The running top offset sets each header row's position and finally the header band
    /// height.
    /// </summary>
    public virtual void BuildPayments(ReportGiftCardData data)
    {
        var paymentReportData = AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = "GiftCards";
        }, null, "paymentReportHeader", "paymentDetailHeader");
        var paymentHeaderReport = paymentReportData.detailReport;
        var paymentHeaderDetail = paymentReportData.detailBand;
        paymentHeaderReport.Level = 8;

        var top = 0f;
        // VAT rows appear only when the customer is explicitly not VAT-liable; a null Customer
        // makes the comparison false, so they are skipped.
        if (data.Customer?.VATLiability == VATLiability.No)
        {
            paymentHeaderDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>(Localizer.GetReportInvoiceTotalWithoutVAT(),
                PageWidth, l => { l.TopF = top; });
            paymentHeaderDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>("#024#", PageWidth, l =>
            {
                l.TopF = top;
                // The amount column ends at the line edge: with CharCount 42 it starts at
                // character 28 and spans characters 28 to 41.
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            });
            top += CharHeight;
            paymentHeaderDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>(Localizer.GetReportInvoiceTotalVAT(), PageWidth, l =>
            {
                l.TopF = top;
            });
            paymentHeaderDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>("#023#", PageWidth, l =>
            {
                l.TopF = top;
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            });
            top += CharHeight;
        }
        
        // The total row is always printed: at top 0 when there are no VAT rows, or at 2 ×
        // CharHeight below them.
        paymentHeaderDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>(Localizer.GetReportInvoiceTotal("EUR"),
            PageWidth, l =>
            {
                l.TopF = top;
                l.Font = new DXFont(l.Font, DXFontStyle.Bold);
            });
        paymentHeaderDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>("#015#", PageWidth, l =>
        {
            l.TopF = top;
            l.LeftF = CharWidth * (CharCount - 14);
            l.WidthF = CharWidth * 14;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
            l.Font = new DXFont(l.Font, DXFontStyle.Bold);
        });

        top += CharHeight;
        // The header height equals the rows placed: 1 × CharHeight without VAT rows, or 3 ×
        // CharHeight with them.
        paymentHeaderDetail.HeightF = top;

        var paymentData = AddDetailReport("Payments", null, null, "paymentReport", "paymentDetail");
        var paymentReport = paymentData.detailReport;
        var paymentDetail = paymentData.detailBand;

        // The expression shows #331#, followed by #333# in parentheses only when #333# is
        // non-empty.
        const string paymentMethodText = "#331# + Iif(#333# != '', '(' + #333# + ')','')";

        // Paper of 32 characters or fewer takes the short payment-method caption.
        paymentDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>(
            CharCount <= 32 ? Localizer.GetReportInvoicePaymentMethodShort(paymentMethodText) : Localizer.GetReportInvoicePaymentMethod(paymentMethodText), PageWidth, null, isDetail: true);
        paymentDetail.AddLabel<ReportGiftCardData, ReportGiftCardItem>("#332#", PageWidth, l =>
        {
            l.LeftF = CharWidth * (CharCount - 14);
            l.WidthF = CharWidth * 14;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, isDetail: true);
        paymentDetail.HeightF = CharHeight;
        paymentReport.Level = 9;

        // The footer is rebound to the one-card list, so its single empty row prints once after
        // the payment rows.
        var paymentFooterDetail = AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = "GiftCards";
        }, null, "paymentReportFooter", "paymentReportFooter");
        var footerReport = paymentFooterDetail.detailReport;
        var footerDetail = paymentFooterDetail.detailBand;
        footerReport.Level = 10;
        footerDetail.AddEmptyRow(CharHeight);

        footerDetail.HeightF = CharHeight;
    }

}
