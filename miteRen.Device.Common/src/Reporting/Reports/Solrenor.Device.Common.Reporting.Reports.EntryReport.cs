/*
 * Builds, in its constructor, a printable A4 DevExpress report for one cash register entry, either
 * an inflow or an expense. Fixed values from the company and entry DTOs are written into label
 * text when the report is built. Item rows are bound by expressions to the "Invoices" or "Entries"
 * member of the supplied data source. Layout works top-down through a report-header sub-band, a
 * level-0 cash summary, a level-1 item table with a header and sum footer, and a bottom-printed
 * signature footer. Each band is placed with running height and left offsets that are reset before
 * the band is filled.
 */
using System;
using System.Drawing;

using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;

using DXFont = DevExpress.Drawing.DXFont;

using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;

using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Device.Common.Interfaces;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Enumerations.Report;

namespace miteRen.Device.Common.Reporting.Reports
{
    /// <summary>
    /// Cash register entry report (receipt or payout voucher) printed on A4.
    /// </summary>
    /// <seealso cref="DevExpress.XtraReports.UI.XtraReport" />
    public class EntryReport : BaseReport<ReportBaseData<ReportBaseItem>, ReportBaseItem, ReportBaseData<ReportBaseItem>>
    {
        protected override ReportBaseData<ReportBaseItem> Data { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="EntryReport"/> class.
        /// </summary>
        /// <param name="posReportProvider">The pos report provider.</param>
        /// <param name="localizerFactory">The localizer factory.</param>
        /// <param name="country">The country.</param>
        /// <param name="companyInfo">The company information.</param>
        public EntryReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory,
            Country country, EntryReportDataSource dataSource,
            CompanyInfoDto companyInfo, RegisterEntryDto RegisterEntry
            )
            : base(posReportProvider, localizerFactory,
                 new BaseReportModel()
                 {
                     PaperType = PaperType.DotMatrix,
                     ReportWidthInMM = 267,
                     MarginTopInMM = 20,
                     ReportLineCharCount = 48,
                     ReportPageHeightInMM = 267,
                     MarginBottomInMM = 20
                 }, country, country.GetLanguage())
        {
            // The report properties below are set before any band is built, because the width and
            // font choices further down read PaperKind, PageWidth and Margins.
            Name = "Test";
            PaperKind = DevExpress.Drawing.Printing.DXPaperKind.A4;
            ReportUnit = ReportUnit.Pixels;
            Landscape = false;
            Padding = new PaddingInfo(0, 0, 0, 0, 96);
            // The single data source is wrapped in a one-element array so the report has exactly
            // one record. The level-1 detail report names its own member ("Invoices" or "Entries")
            // further down.
            DataSource = new EntryReportDataSource[] { dataSource };
            DataMember = "Reports";


            var H2font = base.Font;
            var H1font = base.Font;
            var H1Boldfont = new DXFont(base.Font, DXFontStyle.Bold);

            // Line and data heights are 40% of the measured text height. They are taken from the
            // base font before the A4 branch replaces the fonts, so they do not follow the Arial
            // sizes chosen there.
            var lineheight = PosReportProvider.GetTextHeight(H2font) * 0.4f;
            var dataHeight = PosReportProvider.GetTextHeight(H1font) * 0.4f;
            var textHeight1bold = PosReportProvider.GetTextHeight(H1Boldfont);
            /* set fonts */
            if (base.PaperKind == DevExpress.Drawing.Printing.DXPaperKind.A4)
            {
                // PaperKind was set to A4 above, so in this constructor the header and detail
                // labels use Arial 9. Titles and signatures use Arial 14.
                H2font = new DXFont("Arial", 9);
                H1font = new DXFont("Arial", 14);
                H1Boldfont = new DXFont("Arial", 14, DXFontStyle.Bold);
                base.Font = H2font;
            }

            /*determine width*/
            float width = base.PageWidth;

            if (base.PaperKind == DevExpress.Drawing.Printing.DXPaperKind.A4)
            {
                // The usable width excludes both margins. It drives colWidth, which splits the
                // header and footer into three equal columns.
                width -= (base.Margins.Left + base.Margins.Right);

            }

            float left = (Margins.Left);

            var reportHeader = AddReportHeader();


            ReportHelper.AddEmptyDetail(this);

            ScriptLanguage = ScriptLanguage.CSharp;
            VerticalContentSplitting = VerticalContentSplitting.Exact;
            HorizontalContentSplitting = HorizontalContentSplitting.Exact;

            // Header content goes into a sub-band of the report header. KeepTogether stops its
            // labels from being split across pages.
            var headerBand = new SubBand()
            {
                Parent = reportHeader,
                Dpi = 254,
                Name = "headerBand",
                HeightF = 0,
                Visible = true,
                Font = base.Font,
                Padding = base.Padding,
                KeepTogether = true,
            };
            float height = 0;
            left = 0;
            // These are the table column widths: Razlog 500, Dokument 240, Kupec 500, Znesek 240.
            // Their total is 1480, so the columns start at 0, 500, 740 and 1240. That 1480 also
            // sets the separator lines and the width of the amount labels.
            var decimalWidth = 240;
            var nameWidth = 500;
            var colWidth = (width / 3);
            headerBand.HeightF = 0;


            // Labels on the right side of the header start at two thirds of the usable width,
            // leaving the middle column empty.
            float headerCol = colWidth * 2;
            // The title reads "prejemek" only for an Inflow entry. Any other type, and a null
            // entry, gives "izdatek".
            ReportHelper.AddLabel(headerBand, "Blagajniški " + (RegisterEntry?.Type == RegisterEntryType.Inflow ? "prejemek" : "izdatek"), PageWidth, l =>
            {
                l.LeftF = headerCol;
                l.WidthF = colWidth;
                l.TopF = height;
                l.Font = H1font;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            // The title row advances by dataHeight, the taller H1 step, and not by lineheight.
            height += dataHeight;

            // Uses LongName when it has text, otherwise Name. A null companyInfo gives an empty
            // label.
            ReportHelper.AddLabel(headerBand, (!string.IsNullOrEmpty(companyInfo?.LongName) ? companyInfo?.LongName : companyInfo?.Name) ?? "", PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            height += lineheight;


            // Because + binds tighter than ??, the trailing ?? "" applies to the whole string,
            // which is never null. Number 15 gives "Številka: 15." followed by the year, and a
            // null year leaves the trailing dot.
            ReportHelper.AddLabel(headerBand, $"Številka: {RegisterEntry?.Number ?? ""}." + RegisterEntry?.Year ?? "", PageWidth, l =>
            {
                l.LeftF = headerCol;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            height += lineheight;

            // Height is not advanced after the address, so the address and the date label below
            // share one row.
            ReportHelper.AddLabel(headerBand, companyInfo?.Address + " " + companyInfo?.StreetNumber , PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });

            // A null entry or date leaves just "Datum: ".
            ReportHelper.AddLabel(headerBand, "Datum: " + RegisterEntry?.Date?.ToString("dd.MM.yyyy"), PageWidth, l =>
            {
                l.LeftF = headerCol;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            height += lineheight;


            ReportHelper.AddLabel(headerBand, companyInfo?.PostalCode + " " + companyInfo?.City , PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });

            ReportHelper.AddLabel(headerBand, "Blagajna: (" + RegisterEntry?.RegisterId + ") " + RegisterEntry?.RegisterName, PageWidth, l =>
            {
                l.LeftF = headerCol;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });

            height += lineheight;

            ReportHelper.AddLabel(headerBand, "DŠ: " + companyInfo?.VATNumber, PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });

            // Two line steps leave a blank row before the separator line.
            height += lineheight;
            height += lineheight;

            // The separator spans 1480, the full table width. It is placed at headerBand.HeightF,
            // which is still 0 at this point.
            height += ReportHelper.AddLineA4(headerBand, headerBand.HeightF, nameWidth * 2 + decimalWidth * 2);

            // The level-0 detail report shows the cash sentence. Its labels use fixed text
            // computed now rather than data-bound expressions.
            var cashDetail = AddDetailReport("", setupDetailReportBand: d => d.Level = 0).detailBand;
            height = 0;
            height += lineheight;
            height += lineheight;

            ReportHelper.AddLabel(cashDetail, "Blagajnik", PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            height += lineheight;

            // Inflow is shown only when the type is Inflow. Every other case, including a null
            // entry, reads Expense, and a null result prints as 0.
            var toPay = RegisterEntry?.Type == RegisterEntryType.Inflow ? RegisterEntry?.Inflow : RegisterEntry?.Expense;
            // "izdal" is chosen only for an Expense type, so a type that is neither still reads
            // "prejel".
            ReportHelper.AddLabel(cashDetail, $"je {(RegisterEntry?.Type == RegisterEntryType.Expense ? "izdal" : "prejel")} znesek", PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            // The amount sits on the same row as its caption, starting at colWidth. Its width is
            // 1480 - colWidth, so it ends at the table's right edge. The n2 format gives two
            // decimals with the current culture's group separators.
            ReportHelper.AddLabel(cashDetail, $": {toPay ?? 0:n2} EUR", PageWidth, l =>
            {
                l.LeftF = colWidth;
                l.WidthF = nameWidth * 2 + decimalWidth * 2 - colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            height += lineheight;
            ReportHelper.AddLabel(cashDetail, "z besedami", PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            // The same amount, with null as 0, is spelled out in words on the next row.
            ReportHelper.AddLabel(cashDetail, ": " + NumberToWordsHelper.ToWords(toPay ?? 0, ""), PageWidth, l =>
            {
                l.LeftF = colWidth;
                l.WidthF = nameWidth * 2 + decimalWidth * 2 - colWidth;
                l.TopF = height;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            height += lineheight;
            // Two blank steps plus three text rows make this band five line heights tall.
            cashDetail.HeightF = height;


            left = 0;
            height = 0;

            // A null ExpenseType counts as "" here. Only the exact string "0" selects the invoice
            // table; everything else uses the entries table.
            if ((RegisterEntry?.ExpenseType ?? "") == "0")
            {

                var d1 = AddDetailReport("Invoices", setupDetailReportBand: d => d.Level = 1);
                var detailReport = d1.detailReport;
                var detail1 = d1.detailBand;

                var detailHeader = ReportHelper.AddDetailReportHeaderFooter(detailReport);

                height = 0;

                ReportHelper.AddLabel(detailHeader.Header, "Razlog", PageWidth, l =>
                {
                    l.TopF = height;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += nameWidth;
                ReportHelper.AddLabel(detailHeader.Header, "Dokument", PageWidth, l =>
                {
                    l.TopF = height;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += decimalWidth;

                ReportHelper.AddLabel(detailHeader.Header, "Kupec", PageWidth, l =>
                {
                    l.TopF = height;
                    l.LeftF = left;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += nameWidth;

                ReportHelper.AddLabel(detailHeader.Header, "Znesek", PageWidth, l =>
                {
                    l.TopF = height;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;

                height += lineheight;
                height += ReportHelper.AddLineA4(detailHeader.Header, height, left);
                detailHeader.Header.HeightF = height;


                // Labels passed true take expression text evaluated per row, such as FURSNumber
                // concatenated after a fixed prefix. The Dokument label instead takes plain text
                // built now, so every row repeats this entry's number.
                left = 0;
                ReportHelper.AddLabel(detail1, "'Plačilo računa ' + [FURSNumber]", PageWidth, l =>
                {
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, true);
                left += nameWidth;
                // The width is 10 less than the column, leaving a gap before the Kupec column.
                ReportHelper.AddLabel(detail1, $"{RegisterEntry?.Number ?? ""}." + RegisterEntry?.Year ?? "", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth - 10;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += decimalWidth;
                // The Kupec column is an expression label with empty text.
                ReportHelper.AddLabel(detail1, "", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, true);
                left += nameWidth;
                ReportHelper.AddLabel(detail1, "FormatString('{0:0.00}',[Cash])", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, true);
                left += decimalWidth;
                detail1.HeightF = lineheight;
                /* 
                 * FOOTER
                 */

                height = 0;
                // The footer starts with a separator line, and the sum label is placed at the
                // height it returns.
                height += ReportHelper.AddLineA4(detailHeader.Footer, height, left, true);

                /* Sum columns */
                left = 0;
                // Skipping the first three columns (500 + 240 + 500) puts the sum at 1240, under
                // Znesek.
                left += nameWidth;
                left += decimalWidth;
                left += nameWidth;


                // Sums Cash over all invoice rows of this record and formats it with two decimals.
                ReportHelper.AddLabel(detailHeader.Footer, "FormatString('{0:0.00}',Sum([Cash]))", PageWidth, l =>
                {
                    l.TopF = height;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, true);

                detailHeader.Footer.HeightF = height;
                height = 0;
            }
            else
            {

                // The entries table has the same four columns and widths. The left offset was
                // reset to 0 before the branch, so positions match the invoice table.
                var d1 = AddDetailReport("Entries", setupDetailReportBand: d => d.Level = 1);
                var detailReport = d1.detailReport;
                var detail1 = d1.detailBand;

                var detailHeader = ReportHelper.AddDetailReportHeaderFooter(detailReport);

                height = 0;

                ReportHelper.AddLabel(detailHeader.Header, "Razlog", PageWidth, l =>
                {
                    l.TopF = height;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += nameWidth;
                ReportHelper.AddLabel(detailHeader.Header, "Dokument", PageWidth, l =>
                {
                    l.TopF = height;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += decimalWidth;

                ReportHelper.AddLabel(detailHeader.Header, "Kupec", PageWidth, l =>
                {
                    l.TopF = height;
                    l.LeftF = left;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += nameWidth;

                ReportHelper.AddLabel(detailHeader.Header, "Znesek", PageWidth, l =>
                {
                    l.TopF = height;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;

                height += lineheight;
                height += ReportHelper.AddLineA4(detailHeader.Header, height, left);
                detailHeader.Header.HeightF = height;


                left = 0;
                ReportHelper.AddLabel(detail1, "[ExpenseName]", PageWidth, l =>
                {
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, true);
                left += nameWidth;
                ReportHelper.AddLabel(detail1, $"{RegisterEntry?.Number ?? ""}." + RegisterEntry?.Year ?? "", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth - 10;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += decimalWidth;
                ReportHelper.AddLabel(detail1, "", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, true);
                left += nameWidth;
                // Rows show Expense only for an Expense entry and Inflow for every other type. The
                // footer sum below makes the same choice.
                if (RegisterEntry?.Type == RegisterEntryType.Expense)
                {
                    ReportHelper.AddLabel(detail1, "FormatString('{0:0.00}',[Expense])", PageWidth, l =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, true);
                }
                else
                {
                    ReportHelper.AddLabel(detail1, "FormatString('{0:0.00}',[Inflow])", PageWidth, l =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, true);
                }

                left += decimalWidth;

                detail1.HeightF = lineheight;
                /* 
                 * FOOTER
                 */

                height = 0;
                height += ReportHelper.AddLineA4(detailHeader.Footer, height, left, true);

                /* Sum columns */
                left = 0;
                left += nameWidth;
                left += decimalWidth;
                left += nameWidth;

                if (RegisterEntry?.Type == RegisterEntryType.Expense)
                {
                    ReportHelper.AddLabel(detailHeader.Footer, "FormatString('{0:0.00}',Sum([Expense]))", PageWidth, l =>
                    {
                        l.TopF = height;
                        l.LeftF = left;
                        l.WidthF = decimalWidth;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, true);
                }
                else
                {
                    ReportHelper.AddLabel(detailHeader.Footer, "FormatString('{0:0.00}',Sum([Inflow]))", PageWidth, l =>
                    {
                        l.TopF = height;
                        l.LeftF = left;
                        l.WidthF = decimalWidth;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, true);
                }

                detailHeader.Footer.HeightF = height;
                height = 0;
            }


            // PrintAtBottom pushes the signature block to the bottom of the page instead of
            // directly after the table.
            var groupFooter = ReportHelper.AddReportGroupFooter(this);
            groupFooter.PrintAtBottom = true;


            left = 0;
            // This caption depends on ExpenseType, not on the entry type: "0" gives "Izdal",
            // anything else "Prejel".
            ReportHelper.AddLabel(groupFooter, $"{((RegisterEntry?.ExpenseType ?? "") == "0" ? "Izdal" : "Prejel")} blagajnik", PageWidth, l =>
            {
                l.LeftF = 0;
                l.WidthF = colWidth;
                l.Font = H1font;
                l.TopF = 0;
                l.TextAlignment = TextAlignment.MiddleLeft;

            });
            // The signature line is drawn at dataHeight, below the caption. It is 90% of a column
            // wide and starts at the current left offset, 0 here.
            ReportHelper.AddLineA4(groupFooter, dataHeight, colWidth*.9f, false, left, 0);
            left += colWidth;
            left += colWidth;
            // The second signature sits in the third column, at 2 × colWidth.
            ReportHelper.AddLabel(groupFooter, "Overil", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = colWidth;
                l.Font = H1font;
                l.TopF = 0;
                l.TextAlignment = TextAlignment.MiddleLeft;

            });

            ReportHelper.AddLineA4(groupFooter, dataHeight, colWidth * .9f, false, left, 0);

            left += colWidth;
            // Two data heights cover the caption row and the signature line beneath it.
            groupFooter.HeightF = dataHeight * 2;
        }
    }
}
