/*
 * Builds a DevExpress band layout for closing a register period, entirely in the constructor. The
 * layout has a heading, per-day invoice lists with VAT and payment summaries, totals for the whole
 * period, advance-payment tables and an optional block of SIX receipt text. The single
 * RegisterReportDataListDto becomes the only entry of the data source, and most labels carry
 * expression strings that DevExpress evaluates against it at render time. Each section creates a
 * nested detail report with header and footer, places columns by advancing the shared left cursor,
 * and stacks rows by advancing heightSubHeader before fixing each band's height. PaperKind chooses
 * between A4 sizing with extra columns and character-based receipt sizing.
 */
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using System;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using System.Linq;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Utilities;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Common.Extensions;

namespace miteRen.Device.Common.Reporting.Reports
{
    /// <summary>
    /// All band and label setup happens in the constructor, so the layout is fixed once the object
    /// exists; the class adds no members beyond the Data override and the constructor.
    /// </summary>
    public class RegisterFinishReport : BaseReport<ReportBaseData<ReportInvoiceItem>, ReportInvoiceItem, ReportBaseData<ReportInvoiceItem>>
    {
        #region Data

        /// <summary>
        /// Initialised with a ReportInvoiceData instance, assigned through the generic base data
        /// type; the labels below bind to fields of the DataSource set in the constructor.
        /// </summary>
        protected override ReportBaseData<ReportInvoiceItem> Data { get; set; } = new ReportInvoiceData();

        #endregion Data

        #region Ctor

        /// <summary>
        /// The language comes from the country through GetLanguage, and both go to the base
        /// constructor before any line here runs. PaperKind, PageWidth, Margins, CharWidth,
        /// CharHeight and CharCount are read below but never assigned in this class.
        /// </summary>
        public RegisterFinishReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, PosReportModel model
            , RegisterReportDataListDto reportData, Country country)
            : base(posReportProvider, localizerFactory, model, country, country.GetLanguage())
        {
            // DataMember is assigned here and again once the data source exists; the later
            // assignment to Reports is the one that stays in force.
            DataMember = nameof(RegisterReportDataDto);
            // Zero padding on all four sides, expressed at 96 dpi.
            Padding = new PaddingInfo(0, 0, 0, 0, 96f);

            // Wraps the one DTO in a single-element Reports list, giving the report a collection
            // to iterate. The advance checks further down call First() on this list, so they
            // always read reportData itself.
            RegisterReportDataSource regReportDataSource = new RegisterReportDataSource()
            {
                Reports = [reportData]
            };
            DataSource = regReportDataSource;
            DataMember = nameof(RegisterReportDataSource.Reports);

            // report
            DXFont font = Font;
            // On receipt paper H1font is the same object as the report font and H2font is a bold
            // variant of it; on A4 all three are replaced below.
            DXFont H1font = Font;
            DXFont H2font = new DXFont(Font, DXFontStyle.Bold);
            if (PaperKind == DXPaperKind.A4)
            {
                // A4 uses Arial 10 for body text and Arial 14 for both headline levels, which
                // differ only in weight. Assigning Font also changes the report default inherited
                // by labels that set no font of their own.
                font = new DXFont("Arial", 10f, DXFontStyle.Regular);
                H1font = new DXFont("Arial", 14f, DXFontStyle.Regular);
                H2font = new DXFont("Arial", 14f, DXFontStyle.Bold);
                Font = font;
            }
            // Usable width for full-width labels. On A4 the left and right margins are removed, so
            // a page width of 2100 with margins of 100 each leaves 1900; other paper uses
            // PageWidth unchanged.
            float maxWidth = PageWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                maxWidth -= Margins.Left + Margins.Right;
            }
            float left = Margins.Left;

            // REPORT LIST
            var (reportReport, reportDetailBand) = AddDetailReport("ReportList", d =>
            {
                // The outer report list sits at level 0, so it orders before the advance tables
                // added to the root report at levels 1 to 4; its band names are passed explicitly.
                d.Level = 0;
            }, null, "baseDetail", "baseDetailReport");

            // Only the footer of the outer list is kept here; its page break is set at the very
            // end of the constructor.
            var (_, reportDetailBand_footer) = reportReport.AddDetailReportHeaderFooter();
            ReportHelper.AddEmptyDetail(this);

            //BodyBand

            ScriptLanguage = ScriptLanguage.CSharp;
            // Exact splitting lets controls be cut at the page edge instead of being moved whole
            // to the next page, both vertically and horizontally.
            VerticalContentSplitting = VerticalContentSplitting.Exact;
            HorizontalContentSplitting = HorizontalContentSplitting.Exact;

            // Heading block parented to the list's detail band, so it prints with each list entry.
            // It starts at zero height and is sized later from the accumulated heightSubHeader,
            // and KeepTogether asks DevExpress to keep it on one page.
            SubBand sb_header = new()
            {
                Parent = reportDetailBand,
                Dpi = 254,
                HeightF = 0,
                Name = "headerBand",
                Visible = true,
                Font = Font,
                Padding = Padding,
                KeepTogether = true
            };
            // Vertical cursor shared by every section below. Each band resets it to zero, adds one
            // step per row and finally copies it into the band's HeightF, so a row added without
            // advancing it overlaps the next one.
            float heightSubHeader = 0;

            var (reportDaysReports, reportDaysReportsDetailBand) = reportReport.AddDetailReport("DayData", d =>
            {
                // Per-day data is level 2 under the list, ahead of the period-wide VAT summary at
                // level 3 and payment summary at level 4.
                d.Level = 2;
            });
            // Each day starts a new page except after the last one, so no forced break separates
            // the last day from the totals that follow.
            reportDaysReports.PageBreak = PageBreak.AfterBandExceptLastEntry;

            // not very elegant but diffult to specify content size properly, so we use sum omhprints on last band (footer)
            var (_, reportDaysReports_headerFooter_footer) = reportDaysReports.AddDetailReportHeaderFooter();
            reportDaysReports_headerFooter_footer.AddEmptyRow(CharHeight, 0);
            reportDaysReports_headerFooter_footer.AddEmptyRow(CharHeight, CharHeight);
            // Two empty rows of CharHeight each, the second placed at CharHeight, give this footer
            // a height of exactly 2 × CharHeight.
            reportDaysReports_headerFooter_footer.HeightF = CharHeight * 2;

            // Row pitch used for nearly every line: 40 percent of the measured height of the body
            // font, so a measured height of 50 gives 20. The heading multipliers below scale from
            // this value.
            float localHeight = PosReportProvider.GetTextHeight(font) * 0.4f;
            // Asks DevExpress to keep each day's detail band on one page where it can.
            reportDaysReportsDetailBand.KeepTogether = true;

            sb_header.HeightF = 0;
            sb_header.WidthF = maxWidth;
            // First heading line: the localized invoice overview title in the bold H2 font. The
            // callback sets the width to maxWidth, so on A4 the label follows the margin-reduced
            // width.
            sb_header.AddLabel(Localizer.GetReportRegisterFinishHeaderInvoiceOverview(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.Font = H2font;
                l.WidthF = maxWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            // Heading rows are spaced wider than table rows: 1.3 × localHeight on A4 and 1.1 × on
            // other paper. With localHeight 20 each heading step is 26 or 22.
            heightSubHeader += PaperKind == DXPaperKind.A4 ? localHeight * 1.3f : localHeight * 1.1f;
            // DateTime.Now is evaluated while the constructor runs, so the printed time is when
            // the report object was built, shown as day.month.year hour:minute.
            sb_header.AddLabel(Localizer.GetReportRegisterFinishHeaderDate() + ": " + $"{ DateTime.Now:dd.MM.yyyy HH:mm}", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.Font = H1font;
                l.WidthF = maxWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            heightSubHeader += PaperKind == DXPaperKind.A4 ? localHeight * 1.3f : localHeight * 1.1f;
            // Built as an expression, not plain text. The localized from-text and to-text are
            // quoted as string literals and joined to DateFrom and DateTo formatted as dd.MM.yyyy,
            // so the dates come from the bound data.
            sb_header.AddLabel("'" + Localizer.GetReportRegisterFinishHeaderFromDate() + "'" + " + FormatString('{0:dd.MM.yyyy}', [DateFrom]) + '"
                + Localizer.GetReportRegisterFinishHeaderToDate() + "'" + " + FormatString('{0:dd.MM.yyyy}', [DateTo])", PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.Font = H1font;
                    l.WidthF = maxWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
            heightSubHeader += PaperKind == DXPaperKind.A4 ? localHeight * 1.3f : localHeight * 1.1f;
            // Shows the cashier line only when CashierId is not null or empty, using the Cashier
            // field for the name. The row height is still added below, so without a cashier the
            // line stays as blank space.
            sb_header.AddLabel("Iif(IsNullOrEmpty([CashierId]) == False, '" + Localizer.GetReportRegisterFinishHeaderForCashier() + ": ' + [Cashier], '')"
                , PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.Font = H1font;
                    l.WidthF = maxWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
            heightSubHeader += PaperKind == DXPaperKind.A4 ? localHeight * 1.3f : localHeight * 1.1f;
            // The heading band's height is the sum of four heading steps, for example 4 × 26 = 104
            // on A4 with localHeight 20.
            sb_header.HeightF = heightSubHeader;

            // From here on, left is the horizontal cursor within a band, measured from the band's
            // edge; each section resets it to 0 before placing columns.
            left = 0;
            // On A4 value columns are 250 wide and the name column is 600. On other paper both
            // equal a quarter of the configured line length in characters, so with a 48-character
            // line the name column and three value columns each take 12 characters and fill the
            // line exactly.
            var decimalWidth = PaperKind == DXPaperKind.A4 ? 250 : CharWidth * (model.ReportLineCharCount / 4);
            var nameWidth = PaperKind == DXPaperKind.A4 ? 600 : CharWidth * (model.ReportLineCharCount / 4);

            // The per-invoice list is optional; unless ShowAllInvoices is true, each day shows
            // only its VAT and payment summaries.
            if (reportData.ShowAllInvoices == true)
            {
                // INVOICES
                var (reportInvoices, reportInvoicesDetailBand) = reportDaysReports.AddDetailReport("Invoices", d =>
                {
                    // Level 1 puts invoices first among the day's sections, before the VAT summary
                    // at 2 and payments at 3.
                    d.Level = 1;
                });
                // The header and footer bands of the invoice detail report, filled in below.
                var (reportInvoicesHeader, reportInvoicesFooter) = reportInvoices.AddDetailReportHeaderFooter();
                // Cursor reset so the invoice header stacks from its own top.
                heightSubHeader = 0;
                // HEADER 
                reportInvoicesHeader.AddLabel(Localizer.GetReportRegisterFinishDayInvoicesNumber(), PageWidth, l =>
                {
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                // Column positions are cumulative. On A4 the three value columns start at 600, 850
                // and 1100, and the hour column starts at 1350 with a width of 175.
                left += nameWidth;
                reportInvoicesHeader.AddLabel(Localizer.GetReportRegisterFinishCommonWithoutVAT(), PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;
                reportInvoicesHeader.AddLabel(Localizer.GetReportRegisterFinishCommonVAT(), PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;
                reportInvoicesHeader.AddLabel(Localizer.GetReportRegisterFinishCommonWithVAT(), PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;
                // Only A4 adds the time column, 70 percent of a value column wide.
                if (PaperKind == DXPaperKind.A4)
                {
                    reportInvoicesHeader.AddLabel(Localizer.GetReportRegisterFinishDayInvoicesHour(), PageWidth, l =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.7f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    });
                    left += decimalWidth * 0.7f;
                }
                // One row for the column titles, with the separator placed below it.
                heightSubHeader += localHeight;

                if (PaperKind == DXPaperKind.A4)
                {
                    // On A4 the line helper's return value is added to the cursor. At this point
                    // left equals the whole table width, 1525 on A4 with the hour column, and it
                    // is passed as leftF.
                    heightSubHeader += reportInvoicesHeader.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    // Receipt paper draws a separator of CharCount characters at the current
                    // height and then reserves one row for it.
                    reportInvoicesHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                    heightSubHeader += localHeight;
                }

                // The header is one title row tall, plus the separator's row on receipt paper or
                // the helper's returned height on A4.
                reportInvoicesHeader.HeightF = heightSubHeader;
                left = 0;

                // BODY
                reportInvoicesDetailBand.AddLabel("[FURSNumber]", PageWidth, l =>
                {
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
                // One detail row per invoice: the FURSNumber field in the name column, then the
                // three amounts with two decimals. Each column uses the same left and width as its
                // header label, so values line up under their titles.
                left += nameWidth;
                reportInvoicesDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithoutVAT])", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportInvoicesDetailBand.AddLabel("FormatString('{0:0.00}',[VAT])", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportInvoicesDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithVAT])", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                if (PaperKind == DXPaperKind.A4)
                {
                    reportInvoicesDetailBand.AddLabel("[TimeString]", PageWidth, l =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.7f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    });
                    left += decimalWidth * 0.7f;
                }
                // Each invoice row is one localHeight tall, matching the header's row pitch.
                reportInvoicesDetailBand.HeightF = localHeight;
                // Cursor reset before the footer, which lays out from its own top.
                heightSubHeader = 0;

                // FOOTER 
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportInvoicesFooter.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    reportInvoicesFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                    heightSubHeader += localHeight;
                }
                left = 0;

                // Under the invoice number column the footer shows the greatest DateString among
                // the day's invoices, which labels the totals row.
                reportInvoicesFooter.AddLabel("Max([DateString])", PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
                left += nameWidth;
                // Sum aggregates over the rows of this invoice detail report, so each day's footer
                // totals that day's invoices in the same columns as the body.
                reportInvoicesFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithoutVAT]))", PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportInvoicesFooter.AddLabel("FormatString('{0:0.00}',Sum([VAT]))", PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportInvoicesFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithVAT]))", PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;

                heightSubHeader += localHeight;
                // On receipt paper the footer works out as four rows: separator, totals and two
                // empty rows. That is 4 × localHeight, or 80 with localHeight 20.
                reportInvoicesFooter.AddEmptyRow(CharHeight, heightSubHeader);
                heightSubHeader += localHeight;
                reportInvoicesFooter.AddEmptyRow(CharHeight, heightSubHeader);
                heightSubHeader += localHeight;
                reportInvoicesFooter.HeightF = heightSubHeader;
            }

            // VAT_SUMMARY
            var (reportVATSummary, reportVATSummaryDetailBand) = reportDaysReports.AddDetailReport("VATSummary", d =>
            {
                // Per-day VAT breakdown at level 2, after the invoice list. These variables spell
                // VAT in capitals and differ from the period-wide reportVatSummary further down.
                d.Level = 2;
            });
            var (reportVATSummaryHeader, reportVATSummaryFooter) = reportVATSummary.AddDetailReportHeaderFooter();

            left = 0;
            heightSubHeader = 0;
            // The title is an expression joining the localized heading to Max([DateString]), so
            // each day's summary names its own date.
            reportVATSummaryHeader.AddLabel("'" + Localizer.GetReportRegisterFinishDayVATSummaryByVATRates() + "' + Max([DateString])", PageWidth, l =>
            {
                l.WidthF = maxWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            }, true);
            heightSubHeader += localHeight;
            // Column titles sit one row below the title; the rate column is one value-column wide
            // and left aligned.
            reportVATSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishDayVATSummaryVATRate(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            left += decimalWidth;
            reportVATSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishCommonWithoutVAT(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            });
            left += decimalWidth;
            reportVATSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishCommonVAT(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            });
            left += decimalWidth;
            reportVATSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishCommonWithVAT(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            });
            left += decimalWidth;
            // The invoice-count column exists only on A4.
            if (PaperKind == DXPaperKind.A4)
            {
                reportVATSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishDayVATSummaryNumber(), PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth * 0.7f;
            }

            // On receipt paper the cursor first moves past the column title row, then the
            // separator is drawn and given its own row, making the header three rows tall.
            if (PaperKind == DXPaperKind.A4)
            {
                heightSubHeader += reportVATSummaryHeader.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                heightSubHeader += localHeight;
                reportVATSummaryHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                heightSubHeader += localHeight;
            }
            reportVATSummaryHeader.HeightF = heightSubHeader;
            left = 0;

            // BODY
            reportVATSummaryDetailBand.AddLabel("[RateString]", PageWidth, l =>
            {
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            }, useDynamicValues: true);
            // Body rows show the rate text and the three amounts for each VAT rate; on A4 the
            // NumberOfInvoices field fills the count column.
            left += decimalWidth;
            reportVATSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithoutVAT])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVATSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[VAT])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVATSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithVAT])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                reportVATSummaryDetailBand.AddLabel("[NumberOfInvoices]", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.7f;
            }
            reportVATSummaryDetailBand.HeightF = localHeight;
            // Cursor reset for the footer.
            heightSubHeader = 0;

            // FOOTER
            if (PaperKind == DXPaperKind.A4)
            {
                heightSubHeader += reportVATSummaryFooter.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                reportVATSummaryFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                heightSubHeader += localHeight;
            }
            left = 0;

            // Totals start one column in, skipping the rate column, so each sum sits under its own
            // amount column: on A4 at 250, 500 and 750.
            left += decimalWidth;

            reportVATSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithoutVAT]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVATSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([VAT]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVATSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithVAT]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                // Counts are summed like amounts, giving the day's number of invoices in the count
                // column.
                reportVATSummaryFooter.AddLabel("Sum([NumberOfInvoices])", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.7f;
            }
            heightSubHeader += localHeight;
            reportVATSummaryFooter.AddEmptyRow(CharHeight, heightSubHeader);
            heightSubHeader += localHeight;
            reportVATSummaryFooter.AddEmptyRow(CharHeight, heightSubHeader);
            heightSubHeader += localHeight;
            // Same four-row footer as the invoice list on receipt paper: separator, totals and two
            // empty rows.
            reportVATSummaryFooter.HeightF = heightSubHeader;

            // PAYMENTS_SUMMARY
            var (reportPaymentsSummary, reportPaymentsSummaryDetailBand) = reportDaysReports.AddDetailReport("PaymentSummary", d =>
            {
                // Payments come last in each day, at level 3.
                d.Level = 3; 
            });

            var (reportPaymentsSummaryHeader, reportPaymentsSummaryFooter) = reportPaymentsSummary.AddDetailReportHeaderFooter();

            // Here the body is laid out before the header, so the header's A4 separator receives
            // the table width the body leaves in left: 600 + 250 + 175 = 1025.
            left = 0;

            // BODY
            reportPaymentsSummaryDetailBand.AddLabel("[PaymentName]", PageWidth, l =>
            {
                // On receipt paper the payment name spans three quarter-columns, so the name and
                // amount fill the line: 36 + 12 = 48 characters with a 48-character line.
                l.WidthF = PaperKind == DXPaperKind.A4 ? nameWidth : nameWidth * 3;
                l.TextAlignment = TextAlignment.MiddleLeft;
            }, useDynamicValues: true);
            left += PaperKind == DXPaperKind.A4 ? nameWidth : nameWidth * 3;
            reportPaymentsSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[Amount])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                // The share of the total is printed with two decimals and a percent sign, on A4
                // only.
                reportPaymentsSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[PercentOfTotal]) + '%'", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.7f;
            }
            reportPaymentsSummaryDetailBand.HeightF = localHeight;
            heightSubHeader = 0;

            // HEADER
            reportPaymentsSummaryHeader.AddLabel("'" + Localizer.GetReportRegisterFinishDayPaymentSummaryCashSpecification() + "' + Max([DateString])", PageWidth, l =>
            {
                l.WidthF = maxWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            }, true);
            // The title joins the localized heading to the day's Max([DateString]), like the daily
            // VAT title.
            heightSubHeader += localHeight;

            if (PaperKind == DXPaperKind.A4)
            {
                reportPaymentsSummaryHeader.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                reportPaymentsSummaryHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                heightSubHeader += localHeight;
            }
            reportPaymentsSummaryHeader.HeightF = heightSubHeader;
            heightSubHeader = 0;

            // FOOTER
            if (PaperKind == DXPaperKind.A4)
            {
                heightSubHeader += reportPaymentsSummaryFooter.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                reportPaymentsSummaryFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                heightSubHeader += localHeight;
            }
            // Moves left back from the end of the table to the start of the amount column, so the
            // sum sits under the amounts: on A4 1025 − 250 − 175 = 600, on receipt paper 48 − 12 =
            // 36 characters.
            left -= decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                left -= decimalWidth * 0.7f;
            }
            if (PaperKind == DXPaperKind.A4)
            {
                // Only A4 prints the localized total caption in the name column; receipts show the
                // bare sum.
                reportPaymentsSummaryFooter.AddLabel(Localizer.GetReportRegisterFinishCommonTotal(), PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = 0;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
            }
            // Sum of Amount across the day's payment rows.
            reportPaymentsSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([Amount]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            heightSubHeader += localHeight;
            reportPaymentsSummaryFooter.AddEmptyRow(CharHeight, heightSubHeader);
            heightSubHeader += localHeight;
            reportPaymentsSummaryFooter.AddEmptyRow(CharHeight, heightSubHeader);
            heightSubHeader += localHeight;
            // Two padding rows follow the total, so on receipt paper this footer is four rows
            // tall.
            reportPaymentsSummaryFooter.HeightF = heightSubHeader;

            // VAT_SUMMARY
            var (reportVatSummary, reportVatSummaryDetailBand) = reportReport.AddDetailReport("VATSummary", d =>
            {
                // Period-wide VAT summary attached to the outer list at level 3, so it follows all
                // day sections. It uses the same VATSummary member name as the per-day table, but
                // under the list instead of under a day.
                d.Level = 3;
            });

            var (reportVatSummaryHeader, reportVatSummaryFooter) = reportVatSummary.AddDetailReportHeaderFooter();

            // BODY
            left = 0;
            heightSubHeader = 0;
            // Unlike the per-day header, this title is plain localized text with no date
            // expression.
            reportVatSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishVATSummaryByVATRates(), PageWidth, l =>
            {
                l.WidthF = maxWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            heightSubHeader += localHeight;
            reportVatSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishVATSummaryVATRate(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            left += decimalWidth;
            reportVatSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishCommonWithoutVAT(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            });
            left += decimalWidth;
            reportVatSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishCommonVAT(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            });
            left += decimalWidth;
            reportVatSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishCommonWithVAT(), PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            });
            left += decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                reportVatSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishVATSummaryNumber(), PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth * 0.7f;
            }


            if (PaperKind == DXPaperKind.A4)
            {
                heightSubHeader += reportVatSummaryHeader.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                heightSubHeader += localHeight;
                reportVatSummaryHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                heightSubHeader += localHeight;
            }

            reportVatSummaryHeader.HeightF = heightSubHeader;
            left = 0;

            reportVatSummaryDetailBand.AddLabel("[RateString]", PageWidth, l =>
            {
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVatSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithoutVAT])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVatSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[VAT])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVatSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithVAT])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                reportVatSummaryDetailBand.AddLabel("[NumberOfInvoices]", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.7f;
            }
            reportVatSummaryDetailBand.HeightF = localHeight;
            heightSubHeader = 0;

            // FOOTER
            if (PaperKind == DXPaperKind.A4)
            {
                heightSubHeader += reportVatSummaryFooter.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                reportVatSummaryFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                heightSubHeader += localHeight;
            }

            left = 0;
            // Totals again start after the rate column.
            left += decimalWidth;

            reportVatSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithoutVAT]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVatSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([VAT]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            reportVatSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithVAT]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                reportVatSummaryFooter.AddLabel("Sum([NumberOfInvoices])", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.7f;
            }
            heightSubHeader += localHeight;
            // This footer has one padding row instead of two, so on receipt paper its height is 3
            // × localHeight.
            reportVatSummaryFooter.AddEmptyRow(CharHeight, heightSubHeader);
            heightSubHeader += localHeight;
            reportVatSummaryFooter.HeightF = heightSubHeader;

            // PAYMENTS_SUMMARY
            var (reportTotalPaymentsSummary, reportTotalPaymentsSummaryDetailBand) = reportReport.AddDetailReport("PaymentSummary", d =>
            {
                // Period-wide payments at level 4, the last of the list's nested sections.
                d.Level = 4;
            });

            var (reportTotalPaymentsSummaryHeader, reportTotalPaymentsSummaryFooter) = reportTotalPaymentsSummary.AddDetailReportHeaderFooter();

            left = 0;

            // BODY
            reportTotalPaymentsSummaryDetailBand.AddLabel("'(' + [PaymentID] + ') - '  + [PaymentName]", PageWidth, l =>
            {
                // Rows show the payment ID in parentheses before the name, so ID 3 named Cash
                // prints as (3) - Cash.
                l.WidthF = PaperKind == DXPaperKind.A4 ? nameWidth : nameWidth * 3;
                l.TextAlignment = TextAlignment.MiddleLeft;
            }, useDynamicValues: true);
            left += PaperKind == DXPaperKind.A4 ? nameWidth : nameWidth * 3;
            reportTotalPaymentsSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[Amount])", PageWidth, l =>
            {
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            left += decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                reportTotalPaymentsSummaryDetailBand.AddLabel("FormatString('{0:0.00}',[PercentOfTotal]) + '%'", PageWidth, l =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.7f;
            }
            reportTotalPaymentsSummaryDetailBand.HeightF = localHeight;
            heightSubHeader = 0;

            // HEADER
            reportTotalPaymentsSummaryHeader.AddLabel(Localizer.GetReportRegisterFinishPaymentSummaryCashSpecification(), PageWidth, l =>
            {
                l.WidthF = maxWidth;
                l.TextAlignment = TextAlignment.MiddleLeft;
            });
            // Plain localized title without a date, as in the period-wide VAT header.
            heightSubHeader += localHeight;

            if (PaperKind == DXPaperKind.A4)
            {
                heightSubHeader += reportTotalPaymentsSummaryHeader.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                reportTotalPaymentsSummaryHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                heightSubHeader += localHeight;
            }
            reportTotalPaymentsSummaryHeader.HeightF = heightSubHeader;
            heightSubHeader = 0;

            // FOOTER
            if (PaperKind == DXPaperKind.A4)
            {
                reportTotalPaymentsSummaryFooter.AddLineA4(heightSubHeader, leftF: left);
            }
            else
            {
                reportTotalPaymentsSummaryFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                heightSubHeader += localHeight;
            }
            // Same step back as in the daily payment footer, placing the total under the amount
            // column.
            left -= decimalWidth;
            if (PaperKind == DXPaperKind.A4)
            {
                left -= decimalWidth * 0.7f;
            }
            if (PaperKind == DXPaperKind.A4)
            {
                reportTotalPaymentsSummaryFooter.AddLabel(Localizer.GetReportRegisterFinishCommonTotal(), PageWidth, l =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = 0;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
            }
            reportTotalPaymentsSummaryFooter.AddLabel("FormatString('{0:0.00}',Sum([Amount]))", PageWidth, l =>
            {
                l.TopF = heightSubHeader;
                l.LeftF = left;
                l.WidthF = decimalWidth;
                l.TextAlignment = TextAlignment.MiddleRight;
            }, useDynamicValues: true);
            heightSubHeader += localHeight;
            reportTotalPaymentsSummaryFooter.AddEmptyRow(CharHeight, heightSubHeader);
            heightSubHeader += localHeight;
            // Only one padding row here, so on receipt paper this footer is three rows tall:
            // separator, total and one empty row.
            reportTotalPaymentsSummaryFooter.HeightF = heightSubHeader;

            //REPORT BODY
            //----------------------------------------------

            if (regReportDataSource.Reports.First().AdvanceSummary.RecievedAdvances.Any())
            {
                //SUMMARY RECIEVED ADVANCES
                var (reportAdvanceSummaryReceived, reportAdvanceSummaryReceivedDetailBand) = AddDetailReport("AdvanceSummary.RecievedAdvances", (d) =>
                {
                    // Received advances are built only if the list has entries when the report is
                    // constructed. The table hangs from the root report at level 1, after the
                    // report list at level 0, and its data member is a dotted path into
                    // AdvanceSummary.
                    d.Level = 1;
                }, null, "DetailReport", "DetailReportDetail"
                );

                var (reportAdvanceSummaryReceivedHeader, reportAdvanceSummaryReceivedFooter) = reportAdvanceSummaryReceived.AddDetailReportHeaderFooter();
                left = 0;
                heightSubHeader = 0;

                //Advance report elements header
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishRecievedAdvancesSpecification()}", PageWidth, (l) =>
                {
                    l.WidthF = maxWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                heightSubHeader += localHeight;

                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishRecievedAdvancesBuyer()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                // Widths depend on paper. On Custom paper each value column is a full
                // quarter-line; otherwise they shrink to 0.7 and 0.9 so the A4-only VAT columns
                // fit, and paper that is neither Custom nor A4 gets the shrunken widths without
                // those columns. On A4 the header totals 600 + 175 + 225 + 225 + 125 + 225 = 1575.
                left += nameWidth;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishRecievedAdvancesAdvanceNumber()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishRecievedAdvancesItem()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishRecievedAdvancesRecieved()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                // The VAT rate and VAT amount columns are added only on A4.
                if (PaperKind == DXPaperKind.A4)
                {

                    reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishRecievedAdvancesVATPercentage()}", PageWidth, (l) =>
                    {
                        l.TopF = heightSubHeader;
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.5f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    });
                    left += decimalWidth * 0.5f;

                    reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishCommonVAT()}", PageWidth, (l) =>
                    {
                        l.TopF = heightSubHeader;
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.9f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    });
                    left += decimalWidth * 0.9f;
                }
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportAdvanceSummaryReceivedHeader.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    // Receipt header: move below the column titles, draw the separator and give it
                    // a row.
                    heightSubHeader += localHeight;
                    reportAdvanceSummaryReceivedHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                    heightSubHeader += localHeight;
                }

                reportAdvanceSummaryReceivedHeader.HeightF = heightSubHeader;
                // Body columns mirror the header: buyer as CustomerId in parentheses followed by
                // CustomerName, then advance number, item and amount received, each with its
                // header's left and width.
                left = 0;

                //Advance report element body

                reportAdvanceSummaryReceivedDetailBand.AddLabel("'(' + [CustomerId] + ') ' + [CustomerName]", PageWidth, (l) =>
                {
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
                left += nameWidth;
                // The advance number is InternalNumber and Year joined with a dot in one string
                // expression.
                reportAdvanceSummaryReceivedDetailBand.AddLabel("[InternalNumber] + '.' + [Year]", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("[ItemName]", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[Recieved])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                if (PaperKind == DXPaperKind.A4)
                {
                    // The VAT rate shows one decimal and a percent sign, so a rate of 22 prints as
                    // 22.0% where the culture uses a point as decimal separator.
                    reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.0}',[VATRate]) + '%'", PageWidth, (l) =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.5f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, useDynamicValues: true);
                    left += decimalWidth * 0.5f;

                    reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[VAT])", PageWidth, (l) =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.9f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, useDynamicValues: true);
                    left += decimalWidth * 0.9f;
                }

                reportAdvanceSummaryReceivedDetailBand.HeightF = localHeight;

                heightSubHeader = 0;


                //Advance report footer elements
                if (PaperKind == DXPaperKind.A4)
                {
                    // This footer has a separator and one empty row but no totals. On receipt
                    // paper that is 2 × localHeight; on A4 it is the helper's height plus one row.
                    heightSubHeader += reportAdvanceSummaryReceivedFooter.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    reportAdvanceSummaryReceivedFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                    heightSubHeader += localHeight;
                }
                left = 0;
                left += decimalWidth;

                reportAdvanceSummaryReceivedFooter.AddEmptyRow(this.CharHeight, heightSubHeader);
                heightSubHeader += localHeight;
                reportAdvanceSummaryReceivedFooter.HeightF = heightSubHeader;
            }

            // Used advances follow at level 2 with the same columns, the Used amount taking the
            // place of Received. The local names still say Received but refer to the used-advances
            // report.
            if (regReportDataSource.Reports.First().AdvanceSummary.UsedAdvances.Any())
            {
                //SUMMARY USED ADVANCES
                var (reportAdvanceSummaryReceived, reportAdvanceSummaryReceivedDetailBand) = AddDetailReport("AdvanceSummary.UsedAdvances", (d) =>
                {
                    d.Level = 2;
                }, null, "DetailReport", "DetailReportDetail"
                );

                var (reportAdvanceSummaryReceivedHeader, reportAdvanceSummaryReceivedFooter) = reportAdvanceSummaryReceived.AddDetailReportHeaderFooter();
                left = 0;
                heightSubHeader = 0;

                //Advance report elements header
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishUtilizedAdvancesSpecification()}", PageWidth, (l) =>
                {
                    l.WidthF = maxWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                heightSubHeader += localHeight;

                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishUtilizedAdvancesBuyer()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += nameWidth;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishUtilizedAdvancesAdvanceNumber()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishUtilizedAdvancesItem()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishUtilizedAdvancesUsed()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                if (PaperKind == DXPaperKind.A4)
                {

                    reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishUtilizedAdvancesVATPercentage()}", PageWidth, (l) =>
                    {
                        l.TopF = heightSubHeader;
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.5f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    });
                    left += decimalWidth * 0.5f;

                    reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishCommonVAT()}", PageWidth, (l) =>
                    {
                        l.TopF = heightSubHeader;
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.9f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    });
                    left += decimalWidth * 0.9f;
                }
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportAdvanceSummaryReceivedHeader.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    heightSubHeader += localHeight;
                    reportAdvanceSummaryReceivedHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                    heightSubHeader += localHeight;
                }

                reportAdvanceSummaryReceivedHeader.HeightF = heightSubHeader;
                left = 0;

                //Advance report element body

                reportAdvanceSummaryReceivedDetailBand.AddLabel("'(' + [CustomerId] + ') ' + [CustomerName]", PageWidth, (l) =>
                {
                    l.WidthF = nameWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
                left += nameWidth;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("[InternalNumber] + '.' + [Year]", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.7f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("[ItemName]", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[Used])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += PaperKind == DXPaperKind.Custom ? decimalWidth : decimalWidth * 0.9f;
                if (PaperKind == DXPaperKind.A4)
                {
                    reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.0}',[VATRate]) + '%'", PageWidth, (l) =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.5f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, useDynamicValues: true);
                    left += decimalWidth * 0.5f;

                    reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[VAT])", PageWidth, (l) =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.9f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, useDynamicValues: true);
                    left += decimalWidth * 0.9f;
                }

                reportAdvanceSummaryReceivedDetailBand.HeightF = localHeight;

                heightSubHeader = 0;


                //Advance report footer elements
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportAdvanceSummaryReceivedFooter.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    reportAdvanceSummaryReceivedFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                    heightSubHeader += localHeight;
                }
                left = 0;
                left += decimalWidth;

                reportAdvanceSummaryReceivedFooter.AddEmptyRow(this.CharHeight, heightSubHeader);
                heightSubHeader += localHeight;
                reportAdvanceSummaryReceivedFooter.HeightF = heightSubHeader;
            }

            // Open advance balances appear only on A4 and only when AdvanceState has entries;
            // level 3 places them after used advances.
            if (PaperKind == DXPaperKind.A4
                    && regReportDataSource.Reports.First().AdvanceSummary.AdvanceState.Any())
            {
                //SUMMARY OPEN ADVANCES
                var (reportAdvanceSummaryReceived, reportAdvanceSummaryReceivedDetailBand) = AddDetailReport("AdvanceSummary.AdvanceState", (d) =>
                {
                    d.Level = 3;
                }, null, "DetailReport", "DetailReportDetail"
                );

                var (reportAdvanceSummaryReceivedHeader, reportAdvanceSummaryReceivedFooter) = reportAdvanceSummaryReceived.AddDetailReportHeaderFooter();
                left = 0;
                heightSubHeader = 0;

                //Advance report elements header
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishOpenAdvancesSpecification()}", PageWidth, (l) =>
                {
                    l.WidthF = maxWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                heightSubHeader += localHeight;

                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishOpenAdvancesBuyer()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.WidthF = nameWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                // Widths here are fixed to A4 sizes: 540 for the buyer (0.9 × 600), then 175, 225,
                // 200, 200 and 225 for number, item, received, used and available, totalling 1565.
                left += nameWidth * 0.9f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishOpenAdvancesAdvanceNumber()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth * 0.7f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishOpenAdvancesItem()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth * 0.9f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishOpenAdvancesSold()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.8f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth * 0.8f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishOpenAdvancesUsed()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.8f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth * 0.8f;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishOpenAdvancesAvailable()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth * 0.9f;
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportAdvanceSummaryReceivedHeader.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    heightSubHeader += localHeight;
                    reportAdvanceSummaryReceivedHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                    heightSubHeader += localHeight;
                }

                reportAdvanceSummaryReceivedHeader.HeightF = heightSubHeader;
                left = 0;

                //Advance report element body

                reportAdvanceSummaryReceivedDetailBand.AddLabel("'(' + [CustomerId] + ') ' + [CustomerName]", PageWidth, (l) =>
                {
                    l.WidthF = nameWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
                left += nameWidth * 0.9f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("[InternalNumber] + '.' + [Year]", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.7f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.7f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("[ItemName]", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.9f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[Recieved])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.8f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.8f;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[Used])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.8f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.8f;
                // Available is read from its own field; nothing here derives it from the received
                // and used columns.
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[Available])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth * 0.9f;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth * 0.9f;
                reportAdvanceSummaryReceivedDetailBand.HeightF = localHeight;

                heightSubHeader = 0;


                //Advance report footer elements
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportAdvanceSummaryReceivedFooter.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    reportAdvanceSummaryReceivedFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                    heightSubHeader += localHeight;
                }
                left = 0;
                left += decimalWidth;

                reportAdvanceSummaryReceivedFooter.AddEmptyRow(this.CharHeight, heightSubHeader);
                heightSubHeader += localHeight;
                reportAdvanceSummaryReceivedFooter.HeightF = heightSubHeader;
            }

            // The advance VAT summary is level 4 and is built only when AdvanceVATSummary has
            // entries. Its columns and totals repeat the layout of the VAT summary tables above.
            if (regReportDataSource.Reports.First().AdvanceSummary.AdvanceVATSummary.Any())
            {
                //SUMMARY ADVANCES VAT
                var (reportAdvanceSummaryReceived, reportAdvanceSummaryReceivedDetailBand) = AddDetailReport("AdvanceSummary.AdvanceVATSummary", (d) =>
                {
                    d.Level = 4;
                }, null, "DetailReport", "DetailReportDetail"
                );

                var (reportAdvanceSummaryReceivedHeader, reportAdvanceSummaryReceivedFooter) = reportAdvanceSummaryReceived.AddDetailReportHeaderFooter();

                //PROBLEM WITH LATER PAGES PRINT
                reportAdvanceSummaryReceivedFooter.KeepTogether = true;

                left = 0;
                heightSubHeader = 0;

                //AdvanceVATSummary report elements header
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishAdvanceVATSummarySpecification()}", PageWidth, (l) =>
                {
                    l.WidthF = maxWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                heightSubHeader += localHeight;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishAdvanceVATSummaryVATRate()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                });
                left += decimalWidth;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishCommonWithoutVAT()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishCommonVAT()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;
                reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishCommonWithVAT()}", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                });
                left += decimalWidth;
                if (PaperKind == DXPaperKind.A4)
                {
                    reportAdvanceSummaryReceivedHeader.AddLabel($"{Localizer.GetReportRegisterFinishAdvanceVATSummaryNumber()}", PageWidth, (l) =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.7f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    });
                    left += decimalWidth * 0.7f;
                }
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportAdvanceSummaryReceivedHeader.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    heightSubHeader += localHeight;
                    reportAdvanceSummaryReceivedHeader.AddLine(CharCount, CharWidth, heightSubHeader);
                    heightSubHeader += localHeight;
                }
                reportAdvanceSummaryReceivedHeader.HeightF = heightSubHeader;
                left = 0;

                //AdvanceVATSummary report element body

                reportAdvanceSummaryReceivedDetailBand.AddLabel("[RateString]", PageWidth, (l) =>
                {
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleLeft;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithoutVAT])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[VAT])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportAdvanceSummaryReceivedDetailBand.AddLabel("FormatString('{0:0.00}',[ValueWithVAT])", PageWidth, (l) =>
                {
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                if (PaperKind == DXPaperKind.A4)
                {
                    reportAdvanceSummaryReceivedDetailBand.AddLabel("[NumberOfInvoices]", PageWidth, (l) =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.7f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, useDynamicValues: true);
                    left += decimalWidth * 0.7f;
                }
                reportAdvanceSummaryReceivedDetailBand.HeightF = localHeight;
                heightSubHeader = 0;

                //AdvanceVATSummary report footer elements
                if (PaperKind == DXPaperKind.A4)
                {
                    heightSubHeader += reportAdvanceSummaryReceivedFooter.AddLineA4(heightSubHeader, leftF: left);
                }
                else
                {
                    reportAdvanceSummaryReceivedFooter.AddLine(CharCount, CharWidth, heightSubHeader, 0);
                    heightSubHeader += localHeight;
                }
                left = 0;
                // Totals skip the rate column, as in the other VAT tables.
                left += decimalWidth;
                reportAdvanceSummaryReceivedFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithoutVAT]))", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportAdvanceSummaryReceivedFooter.AddLabel("FormatString('{0:0.00}',Sum([VAT]))", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                reportAdvanceSummaryReceivedFooter.AddLabel("FormatString('{0:0.00}',Sum([ValueWithVAT]))", PageWidth, (l) =>
                {
                    l.TopF = heightSubHeader;
                    l.LeftF = left;
                    l.WidthF = decimalWidth;
                    l.TextAlignment = TextAlignment.MiddleRight;
                }, useDynamicValues: true);
                left += decimalWidth;
                if (PaperKind == DXPaperKind.A4)
                {
                    reportAdvanceSummaryReceivedFooter.AddLabel("Sum([NumberOfInvoices])", PageWidth, (l) =>
                    {
                        l.LeftF = left;
                        l.WidthF = decimalWidth * 0.7f;
                        l.TextAlignment = TextAlignment.MiddleRight;
                    }, useDynamicValues: true);
                    left += decimalWidth * 0.7f;
                }
                heightSubHeader += localHeight;

                //empty row footer (padding)
                reportAdvanceSummaryReceivedFooter.AddEmptyRow(this.CharHeight, heightSubHeader);
                heightSubHeader += localHeight;

                reportAdvanceSummaryReceivedFooter.HeightF = heightSubHeader;
            }
            
            // SIX payments receipt
            if (!string.IsNullOrEmpty(reportData.SIXPaymentsReciept))
            {
                // Optional block of SIX receipt text, added as another sub band of the list's
                // detail band. KeepTogether is off, so long text may be split across pages.
                SubBand sixPaymentsSubBand = new()
                {
                    Parent = reportDetailBand,
                    Dpi = 254,
                    HeightF = 0,
                    Name = $"sixPaymentsSubBand",
                    KeepTogether = false
                };
                // Vertical cursor for this block only, separate from heightSubHeader.
                float localSixButtomHeight = 0;

                // Add default spacing under the label text itself
                localSixButtomHeight += PaperKind == DXPaperKind.A4 ? localHeight * 1.3f : localHeight * 1.1f;

                // Lines are split on CR LF only, and empty entries are removed, so blank lines in
                // the text leave no gaps.
                var sixPaymentsSubLines = reportData.SIXPaymentsReciept.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int qrLine = 0; qrLine < sixPaymentsSubLines.Length; qrLine++)
                {
                    var qrLineText = sixPaymentsSubLines[qrLine];
                    // Each line becomes its own label in the body font, one localHeight below the
                    // previous one. Three lines on A4 with localHeight 20 give a block 26 + 60 =
                    // 86 tall.
                    sixPaymentsSubBand.AddLabel(qrLineText, PageWidth, l =>
                    {
                        l.TopF = localSixButtomHeight;
                        l.WidthF = maxWidth;
                        l.TextAlignment = TextAlignment.MiddleLeft;
                        l.Font = font;
                    });
                    localSixButtomHeight += localHeight;
                }
                sixPaymentsSubBand.HeightF = localSixButtomHeight;
            }

            // Adds a page break after each list entry's footer except the last. The Reports list
            // built above has a single entry, which is also the last, so no break follows it.
            reportDetailBand_footer.PageBreak = PageBreak.AfterBandExceptLastEntry;
        }

        #endregion Ctor
    }
}
