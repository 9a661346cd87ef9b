/*
 * Builds a cash-journal report, laid out in code, for a list of cashier report records, with each
 * record printed as a title block, an entry table with totals, the balances before and after, and
 * a signature area. The constructor does all the work. It configures the page, binds the records
 * as the data source, adds the header, footer and empty detail through ReportHelper, and then
 * creates four nested detail reports at levels 0 to 3. It fills each of those with labels placed
 * by hand, using running `left` and `height` cursors that are reset between sections. The columns
 * share fixed widths in tenths of a millimetre, so the header, entry rows, totals and balance rows
 * line up.
 */
using System;
using System.Collections.Generic;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using miteRen.Common.Extensions;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;

namespace miteRen.Device.Common.Reporting.Reports
{
    /// <summary>
    /// A report whose source data, items and model all use ReportBaseData/ReportBaseItem, with all
    /// layout set up in the constructor.
    /// </summary>
    public class CashierReport
        : BaseReport<ReportBaseData<ReportBaseItem>, ReportBaseItem, ReportBaseData<ReportBaseItem>>
    {
        protected override ReportBaseData<ReportBaseItem> Data { get; set; }

        /// <summary>
        /// Passes an A4 page model and the language for the given country to the base class, then
        /// builds the band tree over `dataSource`.
        /// </summary>
        public CashierReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, miteRen.Common.Enumerations.Country country, List<miteRen.Common.DTOs.Register.CashierReportData> dataSource) 
            : base(
                posReportProvider,
                localizerFactory,
                new BaseReportModel
                {
                    PaperType = miteRen.Common.Enumerations.Report.PaperType.A4,
                    ReportWidthInMM = 267,
                    MarginTopInMM = 20,
                    ReportLineCharCount = 48,
                    ReportPageHeightInMM = 267
                },
                country,
                country.GetLanguage()
                )
        {
                 
            
            #region Init
         
            base.Name = "Test";
            base.PaperKind = DXPaperKind.A4;
            // All sizes and offsets below are in tenths of a millimetre, so a width of 240 is 24
            // mm.
            base.ReportUnit = ReportUnit.TenthsOfAMillimeter;
            base.Landscape = false;
            base.DataMember = "RegisterReportDataDto";

            this.Padding = new PaddingInfo(0, 0, 0, 0, 96f);


            CashierReportDataSource cashierReportDataSource = new CashierReportDataSource();

            cashierReportDataSource = new CashierReportDataSource
            {
                Reports = dataSource,
            };
            
            // The record list itself is the data source, and the emptied DataMember below makes
            // the report iterate that list directly.
            base.DataSource = cashierReportDataSource.Reports;

            base.DataMember = "";

            DXFont font = this.Font;
            DXFont H1font = this.Font;
            DXFont H2font = new DXFont(this.Font, DXFontStyle.Bold);

            // These heights are measured from the report's font as it stands here, before the A4
            // block below replaces it, so the Arial fonts chosen there do not change them.
            float charHeight = PosReportProvider.GetTextHeight(font) * 0.4f;

            float H1charHeight = PosReportProvider.GetTextHeight(H1font) * 0.4f;

            float H2charHeight = PosReportProvider.GetTextHeight(H2font);

            // PaperKind was set to A4 just above, so this block runs and switches to 9 pt body
            // text with 14 pt headings.
            if (base.PaperKind == DXPaperKind.A4)
            {
                font = new DXFont("Arial", 9, DXFontStyle.Regular);
                H1font = new DXFont("Arial", 14, DXFontStyle.Regular);
                H2font = new DXFont("Arial", 14, DXFontStyle.Bold);

                this.Font = font;
            }


            

            float maxWidth = base.PageWidth;

            if (base.PaperKind == DXPaperKind.A4)
            {
                // The usable width excludes both side margins, and title labels and signature
                // blocks are sized against it.
                maxWidth -= base.Margins.Left + base.Margins.Right;
            }

            float left = base.Margins.Left;

            #endregion

            // --- Add Header ---
            var myHeader = AddReportHeader();

            ReportHelper.AddReportFooter(this);



            ReportHelper.AddEmptyDetail(this);




            #region Organize into bands


            // --- Organize into bands ---

            base.ScriptLanguage = ScriptLanguage.CSharp;
            base.VerticalContentSplitting = VerticalContentSplitting.Exact;
            base.HorizontalContentSplitting = HorizontalContentSplitting.Exact;

            // A zero-padded sub-band under the page header, kept on one page, whose height is set
            // to one padded text line below.
            XRControl band = new SubBand
            {
                Parent = myHeader,
                Dpi = 254,
                HeightF = 0,
                
                Name = "headerBand",
                Visible = true,


                Font = this.Font,

                Padding = this.Padding,

                KeepTogether = true,
            };

            float height = 0;
            band.HeightF = 0;

            band.WidthF = maxWidth;


            // With A4 this adds 1.3 line heights, giving a little spacing above the content.
            height += base.PaperKind == DXPaperKind.A4 ? charHeight * 1.3F : charHeight * 1.1F;


            band.HeightF = height;
            
            left = 0;

            // Column widths: each number column is 24 mm and the text column is 60 mm. The columns
            // run Zap. št. 0–240, Temeljnica 240–480, Besedilo 480–1080, Prejemki 1080–1320 and
            // Izdatki 1320–1560.
            float decimalWidth = 240;
            float nameWidth = 600;

            #endregion



            // Level 0 holds the title for each record. Level 1 lists its entries with a group
            // header and footer, level 2 shows the balances and level 3 holds the signatures.
            var repDat = AddDetailReport("RepData", d => d.Level = 0, null, $"DetailReport", $"DetailReportDetail").detailBand;
            DevExpress.XtraReports.UI.DetailReportBand masterBand;
            DevExpress.XtraReports.UI.DetailBand masterDetail;
            (masterBand, masterDetail) = AddDetailReport("Entries", d => d.Level = 1, null, $"DetailReport", $"DetailReportDetail");

            var detailBand = AddDetailReport("RepData", d => d.Level = 2, null, $"DetailReport", $"DetailReportDetail").detailBand;
            var detailBand2 = AddDetailReport("RepData", d => d.Level = 3, null, $"DetailReport", $"DetailReportDetail").detailBand;
            DevExpress.XtraReports.UI.GroupHeaderBand masterBandHeader;
            DevExpress.XtraReports.UI.GroupFooterBand masterBandFooter;


            (masterBandHeader, masterBandFooter) = ReportHelper.AddDetailReportHeaderFooter(masterBand);

            left = 0;
            height = 0;
            // Each record's title starts a new page, so every journal prints on its own pages.
            repDat.PageBreak = DevExpress.XtraReports.UI.PageBreak.BeforeBand;
            // The timestamp is formatted into plain text when the report is constructed, not when
            // it is printed, so it is not evaluated as an expression.
            ReportHelper.AddLabel(repDat, $"Datum: {DateTime.Now:dd.MM.yyyy HH:mm}", PageWidth, l =>
            {
                l.TopF = height;
                l.Font = H1font;
                l.WidthF = maxWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            }, useDynamicValues: false);
            height += H1charHeight;

            // This is a report expression evaluated per record, joining the literal text with the
            // record's Number and Date fields.
            ReportHelper.AddLabel(repDat, "'Blagajniški dnevnik ' + [Number] + ' z dne ' + FormatString('{0:dd.MM.yyyy}', [Date])", PageWidth, l =>
            {
                l.TopF = height;
                l.WidthF = maxWidth;
                l.Font = H1font;
                l.TextAlignment = TextAlignment.MiddleLeft;

            }, useDynamicValues: true);
            height += H1charHeight;
            // The title band is two heading lines tall, and `height` is then reset for the column
            // header.
            repDat.HeightF = height;
            height = 0;



            ReportHelper.AddLabel(masterBandHeader, "Zap. št.", PageWidth, l =>
            {
                l.TopF = height;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;

            }, false);

            left += decimalWidth;


            ReportHelper.AddLabel(masterBandHeader, "Temeljnica", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                // The label is 10 units narrower than its column, which leaves a small gap before
                // the right-aligned text that follows.
                l.WidthF = decimalWidth - 10;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, false);

            left += decimalWidth;



            ReportHelper.AddLabel(masterBandHeader, "Besedilo", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = nameWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;

            }, false);

            left += nameWidth;



            ReportHelper.AddLabel(masterBandHeader, "Prejemki", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, false);
            left += decimalWidth;


            ReportHelper.AddLabel(masterBandHeader, "Izdatki", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, false);
            left += decimalWidth;


            height += charHeight;
            // The header band grows by the height returned after drawing the separator line at the
            // bottom of the column titles.
            height += ReportHelper.AddLineA4(masterBandHeader, height, left);
            masterBandHeader.HeightF = height;

            // `left` goes back to 0 so the entry row reuses the same column offsets as the header.
            left = 0;


            // Entry labels have no TopF, so each sits at the top of a one-line detail band.
            ReportHelper.AddLabel(masterDetail, "[ConsecutiveNumber]", PageWidth, l =>
            {
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;

            }, true);

            left += decimalWidth;


            // The document number gets a fixed "BP-" prefix.
            ReportHelper.AddLabel(masterDetail, "'BP-' + [Number]", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth - 10;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, true);

            left += decimalWidth;



            ReportHelper.AddLabel(masterDetail, "[Note]", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = nameWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;

            }, true);

            left += nameWidth;



            // Amounts are formatted with two decimals, using the current culture's decimal
            // separator.
            ReportHelper.AddLabel(masterDetail, "FormatString('{0:0.00}',[Inflow])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, true);
            left += decimalWidth;


            ReportHelper.AddLabel(masterDetail, "FormatString('{0:0.00}',[Expense])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, true);
            left += decimalWidth;

            // One entry per body line, and longer notes do not grow the row here.
            masterDetail.HeightF = charHeight;






            height = 0;
            // The footer starts with a separator line, and the total labels are placed below it at
            // the returned height.
            height += ReportHelper.AddLineA4(masterBandFooter, height, left);



            left = 0;

            left += decimalWidth;
            left += decimalWidth;
            left += nameWidth;

            // Trace: 240 + 240 + 600 − 240 = 840, so "Skupaj:" fills 840–1080, just left of the
            // Prejemki column.
            left -= decimalWidth;
            ReportHelper.AddLabel(masterBandFooter, "Skupaj:", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, false);
            left += decimalWidth;


            // Sum over the entries in this group, so each record gets its own totals.
            ReportHelper.AddLabel(masterBandFooter, "FormatString('{0:0.00}',Sum([Inflow]))", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, true);
            left += decimalWidth;


            ReportHelper.AddLabel(masterBandFooter, "FormatString('{0:0.00}',Sum([Expense]))", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, true);
            left += decimalWidth;


            // 1560 − 480 leaves `left` at 1080, the start of the Prejemki column.
            left -= 2 * decimalWidth;



            masterBandFooter.HeightF = height;

            height = 0;





            // Back to 840, so the balance captions line up under "Skupaj:" and their values under
            // the Prejemki column.
            left -= decimalWidth;

            ReportHelper.AddLabel(detailBand, "Prejšnji saldo:", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, false);
            left += decimalWidth;


            ReportHelper.AddLabel(detailBand, "FormatString('{0:0.00}',[BalanceBefore])", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, true);
            height += charHeight;




            // Each balance line moves the cursor back one column, from 1080 to 840, for its
            // caption before placing the value at 1080.
            left -= decimalWidth;

            ReportHelper.AddLabel(detailBand, "Novi saldo:", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, false);
            left += decimalWidth;


            ReportHelper.AddLabel(detailBand, "FormatString('{0:0.00}',[BalanceAfter])", PageWidth, l =>
            {
                l.TopF = height;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;

            }, true);
            height += charHeight;



            ReportHelper.AddEmptyRow(detailBand, CharHeight, height);
            height += charHeight;
            detailBand.HeightF = height;

            // Signature blocks go on a new page before each record except the first.
            detailBand2.PageBreak = DevExpress.XtraReports.UI.PageBreak.BeforeBandExceptFirstEntry;

            height = 0;



            // Two heading lines of blank space are left above the signature captions.
            height += H1charHeight;
            height += H1charHeight;

            left = 0;

            ReportHelper.AddLabel(detailBand2, "Vknjižil", PageWidth, ls =>
            {
                ls.Font = H1font;
                ls.TopF = height;
                ls.LeftF = left;
                ls.WidthF = nameWidth;
            }, false);

            height += H1charHeight;
            height += H1charHeight;
            // The signature line sits two heading lines below the caption and is as wide as the
            // text column.
            ReportHelper.AddLineA4(detailBand2, height, nameWidth);

            // The second block starts at 600 + 240 = 840, one number column's gap after the first
            // block.
            left += nameWidth + decimalWidth;
            // `height` is reset so "Blagajnik" uses the same vertical positions as "Vknjižil".
            height = 0;

            height += H1charHeight;
            height += H1charHeight;
            ReportHelper.AddLabel(detailBand2, "Blagajnik", PageWidth, ls =>
            {
                ls.Font = H1font;
                ls.TopF = height;
                ls.LeftF = left;
                ls.WidthF = nameWidth; ;
            }, false);

            height += H1charHeight;
            height += H1charHeight;
            ReportHelper.AddLineA4(detailBand2, height, nameWidth, false, left);
            // The band height ends at the line position, four heading lines down.
            detailBand2.HeightF = height;
        }
    }
}
