/*
 * Builds a printable invoice with DevExpress reporting, binding a single invoice record as the
 * data source. The constructor can move zero-value items out of the item list, then adds bands in
 * a fixed sequence: header, item details, optional discounts, taxes and return fees, an empty
 * detail, payments and footer. BuildPayments stacks detail report bands whose Level values 8 to 12
 * set their order: totals, payment rows, a blank row, loyalty balances and free items. BuildFooter
 * passes a running vertical offset through card-terminal slips, voucher clauses, fiscal panels,
 * footer text, configured footer lines and a barcode, and the final offset becomes the band
 * height.
 */
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.Json;

namespace miteRen.Device.Common.Reporting.Reports
{
    public class InvoiceReport : BaseReport<ReportInvoiceData, ReportInvoiceItem, ReportInvoiceData>
    {
        protected override ReportInvoiceData Data { get; set; }

        public InvoiceReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, PosReportModel model, ReportInvoiceData data, Country country) : base(posReportProvider, localizerFactory, model, country, country.GetLanguage(), model.DashedLine, model.BoldText, model.DisplayFreeItemsSeparately)
        {
            // Free items are collected before any filtering so BuildPayments can still list them
            // after they leave data.Items. For example, items valued 5, 0 and 3 give one free
            // item, and with the option set, Items keeps the two non-zero ones.
            List<ReportInvoiceItem> freeItems = [.. data.Items.Where(w => w.Value == 0)];
            if (model.DisplayFreeItemsSeparately)
            {
                // A new list replaces data.Items on the caller's object, so the filtered list is
                // what the detail builder, the footer's voucher-clause scan and any later user of
                // this object see.
                var items = new ReportDataList<ReportInvoiceItem>();
                items.AddRange(data.Items.Where(f => f.Value != 0));
                data.Items = items;
            }

            Data = data;
            // The source holds exactly one invoice, so every band bound to the "Invoices" member
            // renders once. DataMember must match that property name.
            var dataSource = new ReportDataSource
            {
                Invoices = [data]
            };

            DataSource = dataSource;
            DataMember = "Invoices";

            var reportHeader = AddReportHeader();
            // Croatia joins the same three field tokens with hyphens in a different order than
            // other countries. The expression text is passed on to the title rather than evaluated
            // here.
            var documentNumberExpression = country == Country.Croatia ? "#013# + '-' + #001# + '-' + #006#" : "#001# + '-' + #006# + '-' + #013#";
            reportHeader.DocumentTitle = GetDocumentTitle(documentNumberExpression);
            reportHeader.BuildHeader(model, data);

            // The detail builder receives this report, the band and member names, the base-class
            // layout metrics and both display flags. Its items section is therefore built from the
            // already filtered data.Items.
            var detailBuilder = new BaseReportDetail<ReportInvoiceData, ReportInvoiceItem>(this, "Items", DataSource, "Items", DataMember, Font, Padding, CharCount, CharWidth, CharHeight, LayoutWidth, data, DashedLine, BoldText, model.DisplayFreeItemsSeparately, ShouldDisplayDiscountSection(model));
            detailBuilder.BuildItemsReportDetail(model, data, "DetailReport", "DetailReportDetail");

            // Discounts need both the data flag and the model option. Taxes and return fees depend
            // only on the data flags.
            if (data.HasDiscounts && model.DisplayDiscountSection)
            {
                BuildDiscounts(data.IsFiscalInvoice);
            }

            if (data.HasTaxes)
            {
                BuildTaxes();
            }

            if (data.HasReturnFees)
            {
                BuildReturnFee(data, DataMember);
            }

            ReportHelper.AddEmptyDetail(this);

            // freeItems is passed separately because data.Items may no longer contain the
            // zero-value items.
            BuildPayments(data, model.DisplayFreeItemsSeparately, freeItems);

            var reportFooter = ReportHelper.AddReportFooter(this);
            BuildFooter(reportFooter, model, data, CharWidth, CharHeight, PageWidth, CharCount, Localizer);
        }

        /// <summary>
        /// Subclasses can override this to produce a different title from the same document-number
        /// expression.
        /// </summary>
        protected virtual string GetDocumentTitle(string documentNumberExpression)
        {
            return Localizer.GetReportInvoiceTitle(documentNumberExpression);
        }

        /// <summary>
        /// Every band except the Payments one is bound to "Invoices" and renders once per report.
        /// The Payments detail repeats once per payment entry. Level values fix the order in which
        /// these detail reports follow one another.
        /// </summary>
        public virtual void BuildPayments(ReportInvoiceData data, bool displayFreeItemsSeperately, List<ReportInvoiceItem> freeItems)
        {
            (DetailReportBand paymentreport, DetailBand paymentdetail) = AddDetailReport("", r => { r.DataSource = DataSource; r.DataMember = "Invoices"; }, null, "paymentReportHeader", "paymentDetailHeader");

            paymentreport.Level = 8;
            // height is the running top offset within the totals band. Each row adds CharHeight,
            // and the final value becomes the band height so all labels fit.
            var height = 0f;
            // Fiscal invoices get two extra rows above the grand total, each pairing a localized
            // caption with a right-aligned field expression.
            if (data.IsFiscalInvoice)
            {
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(paymentdetail, Localizer.GetReportInvoiceTotalWithoutVAT(), PageWidth, (l) => l.TopF = height, Font, true, true);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(paymentdetail, "#024#", PageWidth, (l) =>
                {
                    l.TopF = height;
                    // The amount column is the rightmost 14 character cells. With CharCount 42,
                    // LeftF is 28 × CharWidth and the column spans the remaining 14 cells.
                    l.LeftF = CharWidth * (CharCount - 14);
                    l.WidthF = CharWidth * 14;
                    l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                    l.HeightF = CharHeight;
                }, Font, true, true);

                height += CharHeight;

                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(paymentdetail, Localizer.GetReportInvoiceTotalVAT(), PageWidth, (l) => l.TopF = height, true, true);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(paymentdetail, "#023#", PageWidth, (l) =>
                {
                    l.TopF = height;
                    l.LeftF = CharWidth * (CharCount - 14);
                    l.WidthF = CharWidth * 14;
                    l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                    l.HeightF = CharHeight;
                }, Font, true, true);
                height += CharHeight;
            }

            // The grand-total caption and its value are both drawn bold by copying the label's
            // font with a bold style. The currency passed to the caption is fixed to "EUR".
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(paymentdetail, Localizer.GetReportInvoiceTotal("EUR"), PageWidth, (l) =>
            {
                l.TopF = height;
                l.Font = new DevExpress.Drawing.DXFont(l.Font, DevExpress.Drawing.DXFontStyle.Bold);
            }, true, true);
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(paymentdetail, "#015#", PageWidth, (l) =>
            {
                l.TopF = height;
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
                l.Font = new DevExpress.Drawing.DXFont(l.Font, DevExpress.Drawing.DXFontStyle.Bold);
            }, true, true);

            height += CharHeight;

            // The band ends up three rows high for fiscal invoices and one row high otherwise.
            paymentdetail.HeightF = height;

            // The tuple's first item is the report band and detailBand is its single detail. The
            // detail is one row high and repeats for each entry under "Payments".
            var pmt = AddDetailReport("Payments", null, null, "paymentReport", "paymentDetail");
            // The selector expression concatenates one field and appends a second field in
            // parentheses only when that second field is non-empty.
            string documentSelector = "#331# + Iif(#333# != '', '(' + #333# + ')','')";

            // Narrow roll paper (32 characters or fewer per line) gets the short caption so the
            // caption and the 14-cell amount column both fit.
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(pmt.detailBand, RollPaper && CharCount <= 32
                ? Localizer.GetReportInvoicePaymentMethodShort(documentSelector)
                : Localizer.GetReportInvoicePaymentMethod(documentSelector),
                PageWidth, null, Font, true, true);
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(pmt.detailBand, "#332#", PageWidth, (l) =>
            {
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, true, true);

            pmt.detailBand.HeightF = CharHeight;
            pmt.Item1.Level = 9;


            (DetailReportBand footer, DetailBand detail) = AddDetailReport("", r => { r.DataSource = DataSource; r.DataMember = "Invoices"; }, null, "paymentReportFooter", "paymentReportFooter");

            // This band adds one blank row after the payment lines, before the loyalty and
            // free-item sections.
            footer.Level = 10;

            ReportHelper.AddEmptyRow(detail, CharHeight);

            detail.HeightF = CharHeight;

            // Loyalty output appears only when the invoice has a loyalty card. Success prints
            // three balance rows, and failure prints a single notice.
            if (data.HasLoyalityCard)
            {
                var loyalityHeight = 0f;
                (DetailReportBand vip, DetailBand vips) = AddDetailReport("", r => { r.DataSource = DataSource; r.DataMember = "Invoices"; }, null, "paymentReportFooter", "paymentReportFooter");

                vip.Level = 11;

                // Each balance row advances by CharHeight − 2 and the two empty rows by a full
                // CharHeight each. With CharHeight 10, the band height is 3 × 8 + 2 × 10 = 44.
                if (data.HasLoyalityCalculationSucceeded)
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(vips, Localizer.GetReportInvoiceLoyalityPointsBefore(data.LoyalityStartingBalance), PageWidth, (l) => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(vips, Localizer.GetReportInvoiceLoyalityPointsNew(data.LoyalityNewBalance), PageWidth, (l) => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(vips, Localizer.GetReportInvoiceLoyalityPointsAfter(data.LoyalityEndingBalance), PageWidth, (l) => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;
                    ReportHelper.AddEmptyRow(vips, CharHeight);
                    loyalityHeight += CharHeight;
                    ReportHelper.AddEmptyRow(vips, CharHeight);
                    loyalityHeight += CharHeight;
                }
                else
                {
                    // On the failure path one row plus two empty rows give a band height of 8 + 20
                    // = 28 when CharHeight is 10.
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(vips, Localizer.GetReportInvoiceLoyalityPointsNotPossible(), PageWidth, (l) => l.TopF = loyalityHeight - 2, Font, false, true);
                    loyalityHeight += CharHeight - 2;
                    ReportHelper.AddEmptyRow(vips, CharHeight);
                    loyalityHeight += CharHeight;
                    ReportHelper.AddEmptyRow(vips, CharHeight);
                    loyalityHeight += CharHeight;
                }
                vips.HeightF = loyalityHeight;
            }

            // The free-item section appears only when separate display is enabled and at least one
            // zero-value item was captured in the constructor.
            if (displayFreeItemsSeperately && freeItems.Count != 0)
            {
                var freeItemsHeight = 0f;

                (DetailReportBand vip, DetailBand vips) = AddDetailReport("", r => { r.DataSource = DataSource; r.DataMember = "Invoices"; }, null, "paymentReportFooter", "paymentReportFooter");

                vip.Level = 12;

                // The section has a bold heading row, then one row per free item name, then two
                // rows of spacing. Three items with CharHeight 10 give a band height of 10 + 30 +
                // 20 = 60.
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(vips, Localizer.GetReportInvoiceFreeItems(), PageWidth, (l) => l.TopF = freeItemsHeight - 2, new DevExpress.Drawing.DXFont(Font, DevExpress.Drawing.DXFontStyle.Bold), false, true);
                freeItemsHeight += CharHeight;

                foreach (var item in freeItems)
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(vips, item.Name, PageWidth, (l) => l.TopF = freeItemsHeight - 2, Font, false, true);
                    freeItemsHeight += CharHeight;
                }

                freeItemsHeight += CharHeight * 2;

                vips.HeightF = freeItemsHeight;
            }
        }

        /// <summary>
        /// Each step either reassigns topF from a helper's returned offset, adds a returned height
        /// to it, or advances it through a ref parameter. The band height is the final offset, so
        /// the order of the steps is the vertical order of the footer.
        /// </summary>
        public void BuildFooter(ReportFooterBand band, PosReportModel model, ReportInvoiceData data, float charWidth, float charHeight, int pageWidth, int charCount, GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer Localizer)
        {
            var topF = 0f;

            // The terminal-slip panels appear only when fiscalization data is displayed and a slip
            // string is present. The slip is then parsed as JSON.
            if (DisplayFiscalizationData && !string.IsNullOrEmpty(data.PosTerminalSlip))
            {
                topF = AddPOSTransactionPanel(band, data, Localizer, pageWidth, charHeight, charWidth, charCount, topF);
            }

            if (data.Items.Where(w => !string.IsNullOrEmpty(w.VoucherClause)).Any())
            {
                // Distinct prints a clause once even when several items carry the same text. Each
                // description returns the new offset used by the next one.
                var descriptions = data.Items.Where(w => !string.IsNullOrEmpty(w.VoucherClause)).Select(s => s.VoucherClause).Distinct();
                foreach (var desc in descriptions)
                {
                    topF = ReportHelper.AddDescription<ReportInvoiceData, ReportInvoiceItem>(band, PageWidth, desc, topF);
                }
            }

            // Roll paper and every other paper type use separate panel builders. Neither is called
            // when fiscalization data is hidden.
            if (DisplayFiscalizationData && model.PaperType == PaperType.ROLLPAPER)
            {
                topF = AddFursPanel(band, data, Localizer, charHeight, pageWidth, topF);
            }
            else if (DisplayFiscalizationData)
            {
                topF = AddFursPanelA4(band, data, Localizer, charHeight, pageWidth, topF);
            }

            if (!string.IsNullOrEmpty(data.FooterDescription))
            {
                if (model.PaperType == PaperType.ROLLPAPER)
                {
                    // Unlike the other helpers, this one's return value is added to topF, not
                    // assigned to it. The non-roll variant passes an extra argument of 1600.
                    topF += ReportHelper.AddFooterDescription<ReportInvoiceData, ReportInvoiceItem>(band, pageWidth, charHeight, topF);
                }
                else
                {
                    topF += ReportHelper.AddFooterDescription<ReportInvoiceData, ReportInvoiceItem>(band, pageWidth, charHeight, topF, 1600);
                }
            }

            // Configured footer lines print in ascending Row order. AddRowToFooter advances topF
            // through its ref parameter.
            var orderedSegments = model.FooterLines.OrderBy(o => o.Row);
            foreach (var segment in orderedSegments)
            {
                AddRowToFooter(band, segment, charWidth, charHeight, ref topF);
            }

            // The barcode needs both fiscalization display and the model's barcode option. The
            // paper type selects the roll or A4 variant.
            if (DisplayFiscalizationData && model.FURSNumberBarCode)
            {
                if (model.PaperType == PaperType.ROLLPAPER)
                {
                    ReportHelper.AddInvoiceBarCode<ReportInvoiceData, ReportInvoiceItem>(band, pageWidth, charHeight, ref topF, PosCountry);
                }
                else
                {
                    ReportHelper.AddInvoiceBarCodeA4<ReportInvoiceData, ReportInvoiceItem>(band, pageWidth, charHeight, ref topF, PosCountry);
                }
            }

            band.HeightF = topF;
        }

        /// <summary>
        /// The slip must be a JSON array; other JSON makes the deserializer throw. Each element
        /// becomes a panel below the previous one, and the returned value is the offset after the
        /// last panel.
        /// </summary>
        public float AddPOSTransactionPanel(Band band, ReportInvoiceData data, GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer Localizer, float pageWidth, float charHeight, float charWidth, int charCount, float topF = 0)
        {
            // With List<object>, each element arrives as a JsonElement. Its ToString gives raw
            // JSON text for objects and arrays, and the plain value for strings. A JSON null array
            // yields an empty list, so topF comes back unchanged.
            var slip = JsonSerializer.Deserialize<List<object>>(data.PosTerminalSlip!) ?? [];

            foreach (var item in slip)
            {
                // Elements whose text is wrapped in braces or brackets are read as structured
                // terminal responses. Any other element is printed as plain text lines in the else
                // branch.
                if ((item.ToString()?.StartsWith('{') == true && item.ToString()?.EndsWith('}') == true) ||
                    (item.ToString()?.StartsWith('[') == true && item.ToString()?.EndsWith(']') == true))
                {

                    var printPOSResonse = JsonSerializer.Deserialize<POSTerminalResponse>(item.ToString() ?? string.Empty);

                    if (printPOSResonse != null)
                    {
                        // A response without LocalPrint draws nothing and leaves topF unchanged.
                        if (printPOSResonse.LocalPrint)
                        {
                            // Two blank rows separate this panel from whatever is above it.
                            topF += 2 * charHeight;
                            var panel = ReportHelper.AddPanel(band, pageWidth, topF);
                            float height = 0;

                            var resp = printPOSResonse;

                            // When CardDataSource is "C", an image ten characters wide goes in the
                            // top-left corner. The text then starts six rows lower regardless of
                            // the image's actual height.
                            if (resp.CardDataSource == "C")
                            {
                                var image = ReportHelper.GetContactless();
                                var size = PosReportProvider.GetImageSize(image);

                                var xBitmap = new DevExpress.XtraReports.UI.XRPictureBox()
                                {
                                    Parent = band,
                                    LeftF = 0,
                                    WidthF = (10 * charWidth),
                                    Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage,
                                    TopF = height,
                                    HeightF = (charWidth * 10 * (size.Height / size.Width)),
                                    CanGrow = false,
                                    CanShrink = true,
                                    ImageSource = image,
                                    ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.TopCenter,
                                    Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 96),
                                    Font = new DevExpress.Drawing.DXFont(panel.Font, DevExpress.Drawing.DXFontStyle.Regular)
                                };

                                height += charHeight * 6;

                                panel.Controls.Add(xBitmap);
                            }

                            // The receipt id label starts 20 character cells from the right edge.
                            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, Localizer.GetReportInvoiceRecepitId() + " " + resp.TransactionNumber, pageWidth, (l) =>
                            {
                                l.LeftF = (charCount - 20) * charWidth;
                                l.TopF = height;
                            }, Font);

                            height += charHeight;

                            // The masked card line shares its row with the amount label below
                            // because height is not advanced after it.
                            if (!string.IsNullOrEmpty(resp.CardNumber))
                            {
                                // All but the last four characters become 'x', so "12345678"
                                // prints as "xxxx5678".
                                var maskCardNumber = new string('x', resp.CardNumber.Length - 4) + resp.CardNumber.Substring(resp.CardNumber.Length - 4);

                                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, resp.CompanyName + ": " + maskCardNumber, pageWidth, (l) =>
                                {
                                    l.LeftF = 0;
                                    l.TopF = height;
                                }, Font);
                            }

                            // The amount is right-aligned by starting it its own length from the
                            // right edge. "12.50 EUR" (9 characters) with charCount 42 starts at
                            // 33 × charWidth.
                            string labelData = POSTerminalHelper.GetTransactionAmount(resp.TransactionAmount1).ToString("n2") + " EUR";

                            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, labelData, pageWidth, (l) =>
                            {
                                l.LeftF = (charCount - labelData.Length) * charWidth;
                                l.Font = new DevExpress.Drawing.DXFont(band.Font, DevExpress.Drawing.DXFontStyle.Bold);
                                l.TopF = height;
                            }, Font);

                            height += charHeight;

                            if (!string.IsNullOrEmpty(resp.TransactionDate))
                            {
                                // Date and time are split into two-character groups, so the date
                                // needs at least six characters and the time at least four.
                                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"TID:{resp.TIDNumber} MID:{resp.MIDNumber}    {resp.TransactionDate.Substring(0, 2)}.{resp.TransactionDate.Substring(2, 2)}.{resp.TransactionDate.Substring(4, 2)} {resp.TransactionTime.Substring(0, 2)}: {resp.TransactionTime.Substring(2, 2)}", pageWidth, (l) =>
                                {
                                    l.LeftF = 0;
                                    l.TopF = height;
                                }, Font);
                                height += charHeight;
                            }

                            // The AID prefix is printed only when an EMV AID is present. Both
                            // variants use the band's font.
                            if (string.IsNullOrEmpty(resp.EMVAID))
                            {
                                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, "APN:" + resp.CompanyName + " ", pageWidth, (l) =>
                                {
                                    l.LeftF = 0;
                                    l.Font = band.Font;
                                    l.TopF = height;
                                });
                            }
                            else
                            {
                                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"AID:{resp.EMVAID}      APN:{resp.CompanyName} ", pageWidth, (l) =>
                                {
                                    l.LeftF = 0;
                                    l.Font = band.Font;
                                    l.TopF = height;
                                });
                            }

                            height += charHeight;

                            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, Localizer.GetReportInvoiceCode() + resp.FullResponseCode + "    AVT:" + resp.AuthorizationCode, pageWidth, (l) =>
                            {
                                l.LeftF = 0;
                                l.TopF = height;
                            }, Font);

                            // Flags "01" and "02" print the approved text and every other flag
                            // prints rejected. The status sits on the same row as the code line,
                            // starting ten cells from the right.
                            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, (new[] { "01", "02" }.Contains(resp.TransactionFlag) ? Localizer.GetReportInvoiceApproved() : Localizer.GetReportInvoiceRejected()) ?? "", pageWidth, (l) =>
                            {
                                l.LeftF = (charCount - 10) * charWidth;
                                l.TopF = height;
                            }, Font);

                            // Two rows follow the last line, then an empty row is placed at the
                            // current height.
                            height += 2 * charHeight;

                            ReportHelper.AddEmptyRow(panel, charHeight, height);

                            panel.HeightF = height;
                            // Disabling shrink keeps the computed height so the offsets of later
                            // footer content stay valid.
                            panel.CanShrink = false;

                            // The next content starts after the panel plus five blank rows.
                            topF += (panel.HeightF) + (5 * charHeight);
                        }
                    }
                }
                else
                {
                    // Plain-text elements are split on CRLF with one label per line and no leading
                    // gap. Three lines with charHeight 10 give a 30-high panel and advance topF by
                    // 80.
                    var lines = (item.ToString() ?? string.Empty).Split("\r\n");
                    var panel = ReportHelper.AddPanel(band, pageWidth, topF);

                    var height = 0f;

                    foreach (var line in lines)
                    {
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, line, pageWidth, (l) =>
                        {
                            l.LeftF = 0;
                            l.TopF = height;
                        }, Font);

                        height += charHeight;
                    }

                    ReportHelper.AddEmptyRow(panel, charHeight, height);

                    panel.HeightF = height;
                    panel.CanShrink = false;

                    topF += (panel.HeightF + 5 * charHeight);
                }
            }

            return topF;
        }
    }
}
