/*
 * Builds a receipt-style DevExpress report section laid out on a fixed character grid, covering
 * item rows, discounts, taxes, payments and loyalty points. The constructor stores the grid
 * metrics (characters per line, character width and height, page width) and the display flags.
 * Every builder reuses them to place labels at multiples of the character width.
 * BuildItemsReportDetail fills this band with captions, item rows and an optional summary.
 * BuildDiscounts, BuildTaxes and BuildPayments each append a header, detail and footer trio of
 * nested bands through AddDetailReport, with ascending Level values so the sections print in that
 * order.
 */
using miteRen.Common.Enumerations;
using miteRen.Device.Common.Extensions;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;


namespace miteRen.Device.Common.Reporting
{
    /// <summary>
    /// Detail report band bound to report data of type T whose rows are TItem. The same class is
    /// reused for every nested section that AddDetailReport creates.
    /// </summary>
    public class BaseReportDetail<T, TItem> : DetailReportBand where T : ReportBaseData<TItem> where TItem : ReportBaseItem
    {
        /// <summary>
        /// Number of characters on one printed line. Column positions and widths are derived from
        /// it, e.g. right-aligned amounts start at CharCount - 14.
        /// </summary>
        private int CharCount { get; set; }

        /// <summary>
        /// Width of one character in report units; multiplied by character counts to turn grid
        /// positions into LeftF and WidthF values.
        /// </summary>
        private float CharWidth { get; set; }

        /// <summary>
        /// Height of one printed line; each text row advances the running vertical offset by this
        /// amount.
        /// </summary>
        private float CharHeight { get; set; }

        private int PageWidth { get; set; }

        /// <summary>
        /// Report data passed on unchanged to every nested band built by AddDetailReport.
        /// </summary>
        private T Data { get; set; }

        /// <summary>
        /// Selects the dashed variant when AddLine draws separator lines in the item header and
        /// footer.
        /// </summary>
        private bool DashedLine { get; set; }
        /// <summary>
        /// When a line mixes only one of the two quantity token groups, this flag decides which
        /// group AddRowToItems rewrites its expressions to.
        /// </summary>
        private bool DisplayDiscountSection { get; set; } = true;

        private bool DisplayFreeItemsSeperately { get; set; } = true;

        /// <summary>
        /// Forces bold text on every item column and caption, whatever the column's own IsBold
        /// setting is.
        /// </summary>
        private bool BoldText { get; set; }

        public BaseReportDetail(
            XRControl parent,
            string name,
            object? dataSource,
            string dataSourceMemberName,
            string dataMember,
            DXFont font,
            PaddingInfo padding,
            int charCount,
            float charWidth,
            float charHeight,
            int pageWidth,
            T data,
            bool dashedLine,
            bool boldText,
            bool displayFreeItemsSeperately,
            bool displayDiscountSection = true)
        {
            // At Dpi 254 all coordinates and sizes on this band are in tenths of a millimetre,
            // matching the header, footer and labels created below.
            Parent = parent;
            Dpi = 254;
            HeightF = 0;
            Level = 0;
            Name = name;
            Visible = true;
            DataSource = dataSource;
            // An empty member name keeps the parent's data member. Otherwise the member is nested
            // under it, e.g. "Invoices" and "Payments" give "Invoices.Payments".
            DataMember = string.IsNullOrEmpty(dataSourceMemberName) ? dataMember : $"{dataMember}.{dataSourceMemberName}";
            Font = font;
            Padding = padding;

            this.Data = data;

            CharCount = charCount;
            CharWidth = charWidth;
            CharHeight = charHeight;
            PageWidth = pageWidth;
            DashedLine = dashedLine;
            BoldText = boldText;
            DisplayFreeItemsSeperately = displayFreeItemsSeperately;
            DisplayDiscountSection = displayDiscountSection;
        }

        /// <summary>
        /// Builds the item section only when the model asks for separator lines or captions; with
        /// both off, nothing is added to the band and Level stays as set by the constructor.
        /// </summary>
        public void BuildItemsReportDetail(BaseReportModel model, T data, string name = "DetailReport", string detailName = "DetailReportDetail")
        {
            var detailReportDetailBand = new BaseDetailBand(this, detailName, Font, Padding);
            if (model.ItemSeperatorLine || model.PrintItemCaptions)
            {
                // Header and footer go first; the item rows then go into the detail band created
                // above, and Level 1 places this section before the discount, tax and payment
                // sections.
                AddDetailReportHeaderFooter(this, model, data, CharCount, CharWidth, CharHeight);

                BuildItems(detailReportDetailBand, model, CharWidth, CharHeight);
                Level = 1;
            }
        }

        /// <summary>
        /// Adds three nested bands: a header with the undiscounted total, one row per discount, and
        /// a footer line. VATLiable picks which value token is bound on the header and detail rows.
        /// </summary>
        public virtual void BuildDiscounts(bool VATLiable)
        {
            (DetailReportBand DiscountReportHeaderBand, DetailBand headerBandDetail) = AddDetailReport("", DiscountReportHeaderBand => {
                // The header band is rebound to this band's own source and member, so it prints
                // once per parent record rather than once per discount.
                DiscountReportHeaderBand.DataSource = DataSource;
                DiscountReportHeaderBand.DataMember = DataMember;
            }, name: "DiscountReportHeader", detailName: "DiscountDetailHeader");

            DiscountReportHeaderBand.Level = 2;

            headerBandDetail.AddLabel<T, TItem>(@"'Vrednost brez popusta'", PageWidth, (XRLabel l) => {
                l.TopF = 0;
            }, Font);
            // Amount labels take the last 14 characters of the line and align right. With
            // CharCount 42 the label starts at character 28 and spans 14 characters.
            headerBandDetail.AddLabel<T, TItem>(VATLiable ? @"#025#" : @"#014#", PageWidth, (XRLabel l) => {
                l.TopF = 0;

                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font);

            // Each band's height is set explicitly to one line, because the bands are created with
            // height 0.
            headerBandDetail.HeightF = CharHeight;

            (DetailReportBand DiscountReportBand, DetailBand detail) = AddDetailReport("Discounts", null, null, name: "DiscountReport", detailName: "DiscountDetail");

            // Detail rows bind to the "Discounts" member nested under this band's data member, so
            // one row prints per discount record.
            detail.AddLabel<T, TItem>(@"'Popust ' + #306#", PageWidth, null, Font, true);
            detail.AddLabel<T, TItem>(VATLiable ? @"#305#" : @"#304#", PageWidth, (XRLabel l) => {
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true);

            detail.HeightF = CharHeight;

            DiscountReportBand.Level = 3;

            (DetailReportBand DiscountReportFooterBand, DetailBand footerBandDetail) = AddDetailReport("", DiscountReportHeaderBand => {
                DiscountReportHeaderBand.DataSource = this.DataSource;
                DiscountReportHeaderBand.DataMember = this.DataMember;
            }, name: "DiscountReportFooter", detailName: "DiscountReportFooter");

            //Vrstica --------------------
            DiscountReportFooterBand.Level = 4;
            // Closes the discount section with a single-line separator, drawn in its own footer
            // band at Level 4.
            footerBandDetail.AddLine(CharCount, CharWidth, CharHeight);
            footerBandDetail.HeightF = CharHeight;
        }

        /// <summary>
        /// Prints a four-column tax table with a header row, one row per tax record and a closing
        /// line, at Levels 5 to 7.
        /// </summary>
        public virtual void BuildTaxes()
        {
            // Splits the space after a 6-character rate column into three equal amount columns,
            // rounding down. For CharCount 42: (42 - 6) / 3 = 12, so the columns start at
            // characters 0, 6, 18 and 30 and end exactly at 42. For CharCount 40: floor(34 / 3) =
            // 11, which leaves one character unused at the right.
            var innerPartWidth = (int)Math.Floor((CharCount - 6) / 3.0m);

            (DetailReportBand TaxReportHeaderBand, DetailBand headerBandDetail) = AddDetailReport("", TaxReportHeaderBand => {
                TaxReportHeaderBand.DataSource = this.DataSource;
                // The header and footer are bound to the "Invoices" member directly rather than to
                // this band's data member, so they repeat once per invoice record.
                TaxReportHeaderBand.DataMember = "Invoices";
            }, name: "taxReportHeader", detailName: "taxDetailHeader");

            TaxReportHeaderBand.Level = 5;

            headerBandDetail.AddLabel<T, TItem>(@"'DDV'", PageWidth, (XRLabel l) => {
                l.LeftF = 0;
                l.WidthF = 6 * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
                l.HeightF = CharHeight;
            }, Font, true, true);

            // Header captions use the same offsets and widths as the data columns below, so each
            // caption sits over its values.
            headerBandDetail.AddLabel<T, TItem>(@"'Znesek zDDV'", PageWidth, (XRLabel l) => {
                l.LeftF = 6 * CharWidth;
                l.WidthF = innerPartWidth * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);

            headerBandDetail.AddLabel<T, TItem>(@"'Osnova'", PageWidth, (XRLabel l) => {
                l.LeftF = (innerPartWidth + 6) * CharWidth;
                l.WidthF = innerPartWidth * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);

            headerBandDetail.AddLabel<T, TItem>(@"'Znesek DDV'", PageWidth, (XRLabel l) => {
                l.LeftF = ((2 * innerPartWidth) + 6) * CharWidth;
                l.WidthF = innerPartWidth * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);

            headerBandDetail.HeightF = CharHeight;

            (DetailReportBand TaxReportBand, DetailBand detail) = AddDetailReport("Taxes", null, null, name: "taxReport", detailName: "taxDetail");

            // Data rows repeat per record of the "Taxes" member, with the same four-column
            // geometry as the header.
            detail.AddLabel<T, TItem>(@"#311#", PageWidth, (XRLabel l) => {
                l.LeftF = 0;
                l.WidthF = 6 * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
                l.HeightF = CharHeight;
            }, Font, true, true);
            detail.AddLabel<T, TItem>("#312#", PageWidth, (XRLabel l) => {
                l.LeftF = 6 * CharWidth;
                l.WidthF = innerPartWidth * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);
            detail.AddLabel<T, TItem>("#313#", PageWidth, (XRLabel l) => {
                l.LeftF = (innerPartWidth + 6) * CharWidth;
                l.WidthF = innerPartWidth * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);
            detail.AddLabel<T, TItem>("#314#", PageWidth, (XRLabel l) => {
                l.LeftF = ((2 * innerPartWidth) + 6) * CharWidth;
                l.WidthF = innerPartWidth * CharWidth;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);

            detail.HeightF = CharHeight;

            TaxReportBand.Level = 6;

            (DetailReportBand TaxReportFooterBand, DetailBand footerBandDetail) = AddDetailReport("", DiscountReportHeaderBand => {
                DiscountReportHeaderBand.DataSource = this.DataSource;
                DiscountReportHeaderBand.DataMember = "Invoices";
            }, name: "taxReportFooter", detailName: "taxReportFooter");
            //Vrstica --------------------
            TaxReportFooterBand.Level = 7;
            // Closing separator line for the tax section, in its own band at Level 7.
            footerBandDetail.AddLine(CharCount, CharWidth, CharHeight);
            footerBandDetail.HeightF = CharHeight;
        }

        /// <summary>
        /// Prints the totals block, one row per payment, a blank spacer and, for loyalty card
        /// holders, the point balances, at Levels 8 to 11.
        /// </summary>
        public virtual void BuildPayments(ReportInvoiceData data)
        {
            var innerPartWidth = (int)Math.Floor((CharCount - 6) / 3.0m);
            (DetailReportBand PaymentReportHeaderBand, DetailBand headerBandDetail) = AddDetailReport("", PaymentReportHeaderBand => {
                PaymentReportHeaderBand.DataSource = this.DataSource;
                PaymentReportHeaderBand.DataMember = "Invoices";
            }, name: "paymentReportHeader", detailName: "paymentDetailHeader");

            PaymentReportHeaderBand.Level = 8;

            // Running vertical offset inside the totals header, so the rows stack without gaps
            // whether or not the VAT rows are present.
            float secondPartHeight = 0;

            // Net and VAT subtotal rows appear only for customers whose VATLiability is Yes. With
            // CharHeight 40, a liable customer gets rows at 0 and 40 and the grand total at 80,
            // giving a band height of 120. Otherwise the total sits at 0 and the height is 40.
            if (data.Customer.VATLiability == VATLiability.Yes)
            {
                headerBandDetail.AddLabel<T, TItem>(@"'SKUPAJ BREZ DDV'", PageWidth, l => l.TopF = secondPartHeight, Font, true, true);
                headerBandDetail.AddLabel<T, TItem>(@"#024#", PageWidth, l => {
                    l.TopF = secondPartHeight;
                    l.LeftF = CharWidth * (CharCount - 14);
                    l.WidthF = CharWidth * 14;
                    l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                    l.HeightF = CharHeight;
                }, Font, true, true);

                secondPartHeight += CharHeight;

                headerBandDetail.AddLabel<T, TItem>(@"'SKUPAJ DDV'", PageWidth, l => l.TopF = secondPartHeight, Font, true, true);
                headerBandDetail.AddLabel<T, TItem>(@"#023#", PageWidth, l => {
                    l.TopF = secondPartHeight;
                    l.LeftF = CharWidth * (CharCount - 14);
                    l.WidthF = CharWidth * 14;
                    l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                    l.HeightF = CharHeight;
                }, Font, true, true);

                secondPartHeight += CharHeight;
            }

            // The grand total row is bold and is created without an explicit font argument; its
            // font is then derived from the label's current font with the bold style added.
            headerBandDetail.AddLabel<T, TItem>(@"'SKUPAJ EUR'", PageWidth, l => {
                l.TopF = secondPartHeight;
                l.Font = new DXFont(l.Font, DXFontStyle.Bold);
            }, isExpression: true);
            headerBandDetail.AddLabel<T, TItem>(@"#015#", PageWidth, l => {
                l.TopF = secondPartHeight;
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
                l.Font = new DXFont(l.Font, DXFontStyle.Bold);
            }, isExpression: true);

            // The final increment means headerBandDetail.HeightF covers every stacked row,
            // including the total.
            secondPartHeight += CharHeight;

            headerBandDetail.HeightF = secondPartHeight;

            (DetailReportBand payments, DetailBand detail) = AddDetailReport("Payments", null, null, name: "paymentReport", detailName: "paymentDetail");

            // The payment caption is shortened on narrow lines of 32 characters or fewer, leaving
            // more room before the right-aligned amount.
            var plaçilnoSredstvo = "Plačilno sredstvo";
            if (CharCount <= 32) { plaçilnoSredstvo = "Plač. sredstvo"; }
            // The payment label concatenates the caption, the method token and, through Iif, the
            // extra token in parentheses only when that token is not empty. When it is empty,
            // nothing is appended.
            detail.AddLabel<T, TItem>(@"'" + plaçilnoSredstvo + ": ' + #331# + Iif(#333# != '', '(' + #333# + ')','')", PageWidth, null, Font, true, true);

            // Payment amount column uses the same last-14-characters right-aligned slot as the
            // other totals.
            detail.AddLabel<T, TItem>(@"#332#", PageWidth, l => {
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);

            detail.HeightF = CharHeight;

            // Level 9 places the per-payment rows after the totals header (Level 8) and before the
            // spacer footer (Level 10).
            payments.Level = 9;

            //Vrstica --------------------
            (DetailReportBand PaymentReportFooterBand, DetailBand footerBandDetail) = AddDetailReport("", PaymentReportHeaderBand => {
                PaymentReportHeaderBand.DataSource = this.DataSource;
                PaymentReportHeaderBand.DataMember = "Invoices";
            }, name: "paymentReportFooter", detailName: "paymentReportFooter");

            PaymentReportFooterBand.Level = 10;
            // The payment footer holds one blank line rather than a separator, keeping a gap
            // before the loyalty block or the end of the section.
            footerBandDetail.AddEmptyRow(CharHeight);
            footerBandDetail.HeightF = CharHeight;

            // Loyalty points displayment
            if (data.HasLoyalityCard)
            {
                // Running offset for the loyalty rows. Each text row advances by CharHeight - 2,
                // and each label is raised by 2, so the first label starts at -2 and the rows sit
                // slightly tighter than normal lines.
                var loyalityHeight = 0f;

                (DetailReportBand PaymentReportLoyalityBand, DetailBand loyalityDetail) = AddDetailReport("", PaymentReportHeaderBand => {
                    PaymentReportHeaderBand.DataSource = this.DataSource;
                    PaymentReportHeaderBand.DataMember = "Invoices";
                }, name: "paymentReportFooter", detailName: "paymentReportFooter");

                // Level 11 prints the loyalty band after all payment bands; it is added only when
                // the customer has a loyalty card.
                PaymentReportLoyalityBand.Level = 11;

                // On success, the starting, new and ending balances are interpolated into fixed
                // text when the report is built, not bound by expression. On failure, a single
                // message row is printed instead. Both paths end with two blank rows.
                if (data.HasLoyalityCalculationSucceeded)
                {
                    loyalityDetail.AddLabel<T, TItem>($"Prejšnje stanje točk zvestobe: {data.LoyalityStartingBalance}", PageWidth, l => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;

                    loyalityDetail.AddLabel<T, TItem>($"Novo točke zvestobe: {data.LoyalityNewBalance}", PageWidth, l => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;

                    loyalityDetail.AddLabel<T, TItem>($"Novo stanje točk zvestobe: {data.LoyalityEndingBalance}", PageWidth, l => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;

                    // empty lines
                    loyalityDetail.AddEmptyRow(CharHeight);
                    loyalityHeight += CharHeight;

                    loyalityDetail.AddEmptyRow(CharHeight);
                    loyalityHeight += CharHeight;
                }
                else
                {
                    loyalityDetail.AddLabel<T, TItem>($"Izpis točk zvestobe ni možen.", PageWidth, l => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;

                    // empty lines
                    loyalityDetail.AddEmptyRow(CharHeight);
                    loyalityHeight += CharHeight;

                    loyalityDetail.AddEmptyRow(CharHeight);
                    loyalityHeight += CharHeight;
                }

                // Band height is the sum of the text and blank row advances. With CharHeight 40
                // the success path gives 3 × 38 + 2 × 40 = 194.
                loyalityDetail.HeightF = loyalityHeight;
            }
        }

        /// <summary>
        /// Creates a nested BaseReportDetail with this band's metrics, plus one detail band inside
        /// it, and attaches it to this band. The caller's setup actions then run, so they can
        /// override the data binding that the constructor derived from dataSourceMemberName.
        /// </summary>
        private (DetailReportBand, DetailBand) AddDetailReport(
            string dataSourceMemberName,
            Action<DetailReportBand> setupDetailReportBand,
            Action<DetailBand> setupDetail = null,
            string name = "DetailReport",
            string detailName = "DetailReportDetail")
        {
            var detailReportBand = new BaseReportDetail<T, TItem>(Parent, name, DataSource, dataSourceMemberName, DataMember, Font, Padding, CharCount, CharWidth, CharHeight, PageWidth, Data, DashedLine, BoldText, DisplayDiscountSection, true);
            // An empty detail name falls back to the nested band's name plus "Detail".
            if (string.IsNullOrEmpty(detailName)) { detailName = detailReportBand.Name + "Detail"; }
            var detailBand = new BaseDetailBand(detailReportBand, detailName, Font, Padding);

            // The detail band is added to the nested band before the nested band joins this band's
            // Bands, then the setup actions run on the attached objects.
            detailReportBand.Bands.Add(detailBand);
            Bands.Add(detailReportBand);
            setupDetailReportBand?.Invoke(detailReportBand);
            setupDetail?.Invoke(detailBand);

            return (detailReportBand, detailBand);
        }

        /// <summary>
        /// Creates the item section's report header and footer. The header holds an optional
        /// separator, the captions and a second separator. The footer holds a separator and, when
        /// ShowSummary is on, one summary text line per item line.
        /// </summary>
        private void AddDetailReportHeaderFooter(
            DetailReportBand band,
            BaseReportModel model,
            T data,
            int charCount,
            float charWidth,
            float charHeight)
        {
            // Header and footer take their font from the band's parent, not from this band, and
            // start at height 0 until content is measured.
            var header = new ReportHeaderBand
            {
                Dpi = 254,
                HeightF = 0,
                Name = "DetailReportHeader",
                Visible = true,
                Parent = band,
                Font = band.Parent.Font
            };
            var footer = new ReportFooterBand
            {
                Dpi = 254,
                HeightF = 0,
                Name = "DetailReportFooter",
                Visible = true,
                Parent = band,
                Font = band.Parent.Font
            };

            // Running vertical offset in the header. The summary loop below also reads and
            // advances it when placing footer labels.
            float height = 0;
            if (model.ItemSeperatorLine)
            {
                // Leading separator at the top of the header and a matching one in the footer,
                // each one line tall.
                header.AddLine(DashedLine, charCount, charWidth, charHeight, PageWidth, height);
                height += charHeight;

                footer.AddLine(DashedLine, charCount, charWidth, charHeight, PageWidth, 0);
                footer.HeightF = charHeight;
            }

            if (model.PrintItemCaptions)
            {
                // Captions advance height through the ref parameter. The extra line added next
                // leaves one blank row between the captions and the closing separator.
                BuildItemCaptions(header, model, charWidth, charHeight, ref height);

                if (model.ItemSeperatorLine)
                {
                    height += charHeight;
                    header.AddLine(DashedLine, charCount, charWidth, charHeight, PageWidth, height);
                    height += charHeight;
                }
            }

            // Builds each summary line as plain padded text: each column value is padded to its
            // configured Length plus one space, so columns line up on the character grid.
            if (model.ShowSummary)
            {
                foreach (var line in model.ItemLines)
                {
                    var text = new System.Text.StringBuilder();
                    foreach (var col in line.Cols)
                    {
                        // Looks up the summary value whose Id matches the column's ColumnBind. A
                        // missing match yields an empty string, which still pads to the column
                        // width. For example, value "12.50" with Length 8 becomes 9 characters.
                        var value = data.SummaryItem.Where(f => f.Id.Equals(col.ColumnBind)).FirstOrDefault()?.Value.ToString() ?? string.Empty;
                        text.Append(value.PadRight((col.Settings.Length ?? 0) + 1));
                    }

                    // Each summary line is one full-width left-aligned label, CharCount characters
                    // wide, at the current running offset.
                    var reportColumn = new XRLabel()
                    {
                        Dpi = 254,
                        WidthF = charCount * charWidth,
                        HeightF = charHeight,
                        Font = band.Parent.Font,
                        TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                        LocationF = new System.Drawing.PointF(0, height),
                        Text = text.ToString(),
                    };

                    footer.Controls.Add(reportColumn);

                    height += charHeight;
                }
            }

            band.Bands.Add(header);
            // Header height is assigned after all header content is placed, so it reflects the
            // accumulated offset.
            header.HeightF = height;
            band.Bands.Add(footer);
        }

        /// <summary>
        /// Lays out the item detail rows from the model's item lines in ascending Row order, each
        /// row below the previous one, then sets the band height to the total advance.
        /// </summary>
        public virtual void BuildItems(DetailBand band, BaseReportModel model, float charWidth, float charHeight)
        {
            var heightOuter = 0f;

            foreach (var rowGroup in model.ItemLines.OrderBy(o => o.Row))
            {
                AddRowToItems(band, rowGroup, charWidth, charHeight, ref heightOuter);
            }

            band.HeightF = heightOuter;
        }

        /// <summary>
        /// Adds one label per column of the line at the current offset, bound to the column's
        /// parsed expression, then advances the offset by one line plus 0.1. A null band adds
        /// nothing and leaves the offset unchanged.
        /// </summary>
        public virtual void AddRowToItems(DetailBand band, SegmentedLine line, float charWidth, float charHeight, ref float height)
        {
            if (band != null)
            {
                // Detects which quantity token groups the line references: #119# or #120# in one
                // group, #106# or #111# in the other.
                var hasDiscountQty = line.Cols.Any(f => f.Expression.Contains("#119#") || f.Expression.Contains("#120#"));
                var hasStandardQty = line.Cols.Any(f => f.Expression.Contains("#106#") || f.Expression.Contains("#111#"));

                // XOR is true only when the line uses exactly one of the two groups; lines using
                // both or neither keep their expressions unchanged.
                var switchControl = hasDiscountQty ^ hasStandardQty;

                foreach (var col in line.Cols)
                {
                    var fontStyle = DXFontStyle.Regular;
                    // BoldText turns on bold for every column; underline comes only from the
                    // column setting, and the two combine when both apply.
                    if ((col.Settings.IsBold || BoldText) && col.Settings.IsUnderlined)
                    {
                        fontStyle = DXFontStyle.Bold | DXFontStyle.Underline;
                    }
                    else if (col.Settings.IsBold || BoldText)
                    {
                        fontStyle = DXFontStyle.Bold;
                    }
                    else if (col.Settings.IsUnderlined)
                    {
                        fontStyle = DXFontStyle.Underline;
                    }

                    if (switchControl)
                    {
                        // With the discount section hidden, #119# and #120# are mapped to #106#
                        // and #111#; with it shown, the mapping runs the other way. Each
                        // replacement is computed from ColumnExpression and stored in Expression.
                        if (!DisplayDiscountSection)
                        {
                            if (col.Expression.Contains("#119#"))
                            {
                                col.Expression = col.ColumnExpression.Replace("#119#", "#106#");
                            }
                            if (col.Expression.Contains("#120#"))
                            {
                                col.Expression = col.ColumnExpression.Replace("#120#", "#111#");
                            }
                        }
                        else
                        {
                            if (col.Expression.Contains("#106#"))
                            {
                                col.Expression = col.ColumnExpression.Replace("#106#", "#119#");
                            }
                            if (col.Expression.Contains("#111#"))
                            {
                                col.Expression = col.ColumnExpression.Replace("#111#", "#120#");
                            }
                        }
                    }

                    // A missing Length gives a zero-width column.
                    var columnLength = col.Settings.Length ?? 0;

                    var reportColumn = new XRLabel()
                    {
                        Parent = band,
                    };
                    // The label text comes from an expression binding built from ColumnExpression,
                    // so values are read per record while the report renders.
                    reportColumn.ExpressionBindings.Add(new ExpressionBinding("Text", ReportHelper.ParseZenmerexFieldExpression<T, TItem>(col.ColumnExpression, true)));
                    reportColumn.TopF = height;
                    reportColumn.LeftF = charWidth * (col.Settings.BeginIndex ?? 0);
                    reportColumn.AutoWidth = false;
                    reportColumn.CanGrow = true;
                    reportColumn.Multiline = col.Settings.AllowNewLine;
                    reportColumn.WordWrap = col.Settings.AllowNewLine;
                    reportColumn.WidthF = charWidth * columnLength;
                    // Starts almost flat with CanGrow on, so the label grows to fit its bound
                    // text; wrapping happens only when AllowNewLine is set.
                    reportColumn.HeightF = 0.1f;
                    reportColumn.TextAlignment = ReportHelper.GetAlignment(col.Settings.Alignment);
                    reportColumn.Font = new DXFont(band.Font, fontStyle);
                    // Removes the label's inner padding so text starts exactly at the
                    // character-grid offset.
                    reportColumn.Padding = new PaddingInfo(0, 0, 0, 0, 96);

                    band.Controls.Add(reportColumn);
                }

                // A line with no columns still takes one line of space, filled by an empty row.
                if (!line.Cols.Any())
                {
                    band.AddEmptyRow(CharHeight, height);
                }

                // The extra 0.1 matches the minimum label height set above, keeping consecutive
                // rows from overlapping.
                height += charHeight + 0.1f;
            }
        }

        /// <summary>
        /// Only item lines with at least one non-empty caption produce a caption row, in ascending
        /// Row order. The header height is set to the resulting offset.
        /// </summary>
        public virtual void BuildItemCaptions(ReportHeaderBand band, BaseReportModel model, float charWidth, float charHeight, ref float height)
        {
            foreach (var rowGroup in model.ItemLines.Where(f => f.Cols.Any(f => !string.IsNullOrEmpty(f.Settings.Caption))).OrderBy(o => o.Row))
            {
                AddItemCaptions(band, rowGroup, charWidth, charHeight, ref height);
            }

            band.HeightF = height;
        }

        /// <summary>
        /// Same column geometry and font rules as AddRowToItems, but each label shows the static
        /// Caption text at a fixed height of one line, and the offset advances by exactly one line.
        /// </summary>
        public virtual void AddItemCaptions(ReportHeaderBand band, SegmentedLine line, float charWidth, float charHeight, ref float height)
        {
            if (band != null)
            {

                foreach (var col in line.Cols)
                {
                    var fontStyle = DXFontStyle.Regular;
                    if ((col.Settings.IsBold || BoldText) && col.Settings.IsUnderlined)
                    {
                        fontStyle = DXFontStyle.Bold | DXFontStyle.Underline;
                    }
                    else if (col.Settings.IsBold || BoldText)
                    {
                        fontStyle = DXFontStyle.Bold;
                    }
                    else if (col.Settings.IsUnderlined)
                    {
                        fontStyle = DXFontStyle.Underline;
                    }

                    var columnLength = col.Settings.Length ?? 0;

                    var reportColumn = new XRLabel()
                    {
                        Parent = band,
                        Text = col.Settings.Caption,
                        TopF = height,
                        LeftF = charWidth * (col.Settings.BeginIndex ?? 0),
                        AutoWidth = false,
                        CanGrow = true,
                        Multiline = col.Settings.AllowNewLine,
                        WordWrap = col.Settings.AllowNewLine,
                        WidthF = charWidth * columnLength,
                        HeightF = charHeight,
                        TextAlignment = ReportHelper.GetAlignment(col.Settings.Alignment),
                        Font = new DXFont(band.Font, fontStyle),
                        Padding = new PaddingInfo(0, 0, 0, 0, 96),
                    };

                    band.Controls.Add(reportColumn);
                }

                if (!line.Cols.Any())
                {
                    // A line with no columns gets an empty row at the current offset; the same
                    // one-line advance below still applies.
                    band.AddEmptyRow(CharHeight, height);
                }

                height += charHeight;
            }
        }
    }
}
