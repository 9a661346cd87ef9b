/*
 * Builds a DevExpress A4 invoice report from one ReportInvoiceData and its PosReportModel
 * settings. The constructor wraps the invoice in a ReportDataSource list named "Invoices". It then
 * adds bands in a fixed order: header, item detail, optional discount, tax and return-fee
 * sections, a FURS detail report, payment and total sections, the footer and the page footer.
 * BuildPayments stacks detail reports whose Level values from 8 to 12 set their print order.
 * BuildFooter keeps a running height through each footer block, including the card-terminal slips
 * drawn by AddPOSTransactionPanel, and finally sizes the band to it.
 */
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Localization.Shared.Interfaces;
using System.Drawing;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace miteRen.Device.Common.Reporting.Reports
{
    /// <summary>
    /// Invoice report in A4 layout, bound to a single invoice whose items feed the shared item
    /// detail builder.
    /// </summary>
    public class InvoiceA4Report : BaseReport<ReportInvoiceData, ReportInvoiceItem, ReportInvoiceData>
    {
        /// <summary>
        /// Set in the constructor before any band is built, so the inherited builders that read
        /// Data see this invoice.
        /// </summary>
        protected override ReportInvoiceData Data { get; set; }

        public InvoiceA4Report(IPosReportProvider posReportProvider,
                                           IZenmerexStringLocalizerFactory localizerFactory,
                                           PosReportModel model,
                                           ReportInvoiceData data,
                                           Country country)
            : base(posReportProvider, localizerFactory, model, country, country.GetLanguage(), model.DashedLine, model.BoldText, model.DisplayFreeItemsSeparately)
        {
            //all invoice items with zero value
            var noValueItems = data.Items.Where(w => w.Value == 0).ToList();

            // With the flag on, only items whose Value is not zero stay in data.Items. For
            // example, three items of 5, 0 and 2 leave two item rows, and the zero-value item is
            // listed later by name in its own section.
            if (model.DisplayFreeItemsSeparately)
            {
                var freeItems = new ReportDataList<ReportInvoiceItem>();
                freeItems.AddRange(data.Items!.Where(f => f.Value != 0));
                data.Items = freeItems;
            }

            // Copied onto the report so the detail builder below receives the same dashed-line and
            // bold settings the base constructor got.
            DashedLine = model.DashedLine;
            BoldText = model.BoldText;

            Data = data;

            // The report binds through DataMember "Invoices", so the single invoice is wrapped in
            // a one-element list. Every detail report below reuses this same DataSource.
            var dataSource = new ReportDataSource()
            {
                Invoices = new List<ReportInvoiceData> { data }
            };

            base.DataSource = dataSource;
            base.DataMember = "Invoices";

            var header = AddReportHeader();
            // The three placeholder tokens are joined with dashes, and Montenegro puts the #013#
            // token first instead of last.
            string documentNumber = country == Country.Montenegro ?
                "#013# + '-' + #001# + '-' + #006#" :
                "#001# + '-' + #006# + '-' + #013#";
            header.DocumentTitle = GetDocumentTitle(documentNumber);
            // Reads the first and only invoice from the data source, which is the same object as
            // data.
            header.BuildHeader(model, dataSource.Invoices[0]);

            // Item rows bind to the "Items" member nested under "Invoices". The discount flag
            // decides whether per-item discount columns are built.
            var detail = new BaseReportDetail<ReportInvoiceData, ReportInvoiceItem>(this, "Items",
                                                                               DataSource, "Items",
                                                                               DataMember,
                                                                               Font,
                                                                               Padding,
                                                                               CharCount,
                                                                               CharWidth,
                                                                               CharHeight,
                                                                               LayoutWidth,
                                                                               data,
                                                                               DashedLine,
                                                                               BoldText,
                                                                               ShouldDisplayDiscountSection(model),
                                                                               true);

            detail.BuildItemsReportDetail(model, data, "DetailReport", "DetailReportDetail");

            // The discount section needs both invoice discounts and the model option. The
            // customer's VAT liability is passed through, and Customer is assumed non-null here.
            if (data.HasDiscounts && model.DisplayDiscountSection)
            {
                BuildDiscounts(data.Customer!.VATLiabilityBool);
            }

            if (data.HasTaxes)
            {
                BuildTaxes();
            }

            if (data.HasReturnFees)
            {
                BuildReturnFee(data, DataMember);
            }

            // An empty detail band is added after the optional sections and before the FURS detail
            // report.
            ReportHelper.AddEmptyDetail(this);

            // Adds a detail report bound to the same invoice list, named "DetailReportFURS".
            // Nothing inside this method adds controls to it.
            AddDetailReport(string.Empty, (detailReport) =>
            {
                detailReport.DataSource = DataSource;
                detailReport.DataMember = "Invoices";
            }, name: "DetailReportFURS", detailName: "FURSDetail");

            // noValueItems goes in as the freeItems argument, so the free-items section lists the
            // zero-value items.
            BuildPayments(data, model.DisplayFreeItemsSeparately, noValueItems);

            // The footer is built after the payments so it follows them on the page. The page
            // footer is added last.
            var footer = AddReportFooterA4();
            BuildFooter(footer, model, data);

            ReportHelper.AddPageFooter(this);
        }

        /// <summary>
        /// Virtual so a derived report can supply another title expression. By default the
        /// localizer wraps the document number expression.
        /// </summary>
        protected virtual string GetDocumentTitle(string documentNumberExpression) => Localizer.GetReportInvoiceTitle(documentNumberExpression);

        /// <summary>
        /// Adds up to five detail reports in order: the totals block (Level 8), one row per payment
        /// (9), a blank spacer (10), loyalty points (11) and free items (12). Each block tracks a
        /// local running height, and the detail band's HeightF is set to it at the end so the band
        /// fits its labels exactly.
        /// </summary>
        public virtual void BuildPayments(ReportInvoiceData data, bool displayFreeItemsSeperately, List<ReportInvoiceItem> freeItems)
        {
            var (reportItem3, reportItem3Detail) = AddDetailReport(string.Empty, (detailReport) =>
            {
                detailReport.DataSource = DataSource;
                detailReport.DataMember = "Invoices";
            }, name: "paymentReportHeader", detailName: "paymentDetailHeader");

            // The Level values 8 to 12 set the order in which these detail reports print within
            // the report.
            reportItem3.Level = 8;

            var height = 0F;

            // VAT-liable customers get two extra rows, total without VAT and total VAT, above the
            // bold grand total. This pushes the grand total down by two CharHeights.
            if (data.Customer.VATLiability == VATLiability.Yes)
            {
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem3Detail, Localizer.GetReportInvoiceTotalWithoutVAT(), PageWidth,
                l =>
                {
                    l.TopF = height;
                }, Font, isExpression: true);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem3Detail, "#024#", PageWidth,
                l =>
                {
                    l.TopF = height;
                    // Right-aligns the amount in the last 14 character cells. With CharCount 48
                    // and CharWidth 10, the label starts at 340, is 140 wide and ends at 480.
                    l.LeftF = CharWidth * (CharCount - 14);
                    l.WidthF = CharWidth * 14;
                    l.TextAlignment = TextAlignment.MiddleRight;
                    l.HeightF = CharHeight;
                }, Font, isExpression: true);
                height += CharHeight;
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem3Detail, Localizer.GetReportInvoiceTotalVAT(), PageWidth,
                l =>
                {
                    l.TopF = height;
                }, isExpression: true);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem3Detail, "#023#", PageWidth,
                l =>
                {
                    l.TopF = height;
                    l.LeftF = CharWidth * (CharCount - 14);
                    l.WidthF = CharWidth * 14;
                    l.TextAlignment = TextAlignment.MiddleRight;
                    l.HeightF = CharHeight;
                }, Font, isExpression: true);
                height += CharHeight;
            }

            // The currency text passed to the total caption is fixed to EUR.
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem3Detail, Localizer.GetReportInvoiceTotal("EUR"), PageWidth,
            l =>
            {
                l.TopF = height;
                l.Font = new DXFont(l.Font, DXFontStyle.Bold);
            }, isExpression: true);
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem3Detail, "#015#", PageWidth,
            l =>
            {
                l.TopF = height;
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
                l.Font = new DXFont(l.Font, DXFontStyle.Bold);
            }, isExpression: true);
            // The totals block is one row tall without VAT liability and three rows tall with it.
            height += CharHeight;

            reportItem3Detail.HeightF = height;

            // This detail report binds to the "Payments" member and repeats its detail band once
            // per payment. Because of that, the band height is a single row.
            var (reportItem2, reportItem2Detail) = AddDetailReport("Payments", name: "paymentReport", detailName: "paymentDetail");

            // The second token is added in parentheses only when it is not an empty string.
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem2Detail, Localizer.GetReportInvoicePaymentMethod("#331# + Iif(#333# != '', '(' + #333# + ')','')"), PageWidth,
                null, Font, isExpression: true, isDetail: true);
            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem2Detail, "#332#", PageWidth,
                l =>
            {
                l.LeftF = CharWidth * (CharCount - 14);
                l.WidthF = CharWidth * 14;
                l.TextAlignment = TextAlignment.MiddleRight;
                l.HeightF = CharHeight;
            }, Font, isExpression: true, isDetail: true);

            reportItem2Detail.HeightF = CharHeight;

            reportItem2.Level = 9;

            var (reportItem4, reportItem4Detail) = AddDetailReport(string.Empty, (detailReport) =>
            {
                detailReport.DataSource = DataSource;
                detailReport.DataMember = "Invoices";
            }, name: "paymentReportFooter", detailName: "paymentReportFooter");

            reportItem4.Level = 10;

            // A one-row blank detail band that separates the payments from the loyalty and
            // free-item blocks.
            ReportHelper.AddEmptyRow(reportItem4Detail, CharHeight);

            reportItem4Detail.HeightF = CharHeight;

            //loylaty
            if (data.HasLoyalityCard)
            {
                //loyality
                var loyalityHeight = 0F;

                // Loyalty text is built from data values at layout time (isExpression false) and
                // is not bound to the data source.
                var (reportLoyality, reportLoyalityDetail) = AddDetailReport(string.Empty, (detailReport) =>
                {
                    detailReport.DataSource = DataSource;
                    detailReport.DataMember = "Invoices";
                }, name: "paymentReportFooter", detailName: "paymentReportFooter");

                reportLoyality.Level = 11;

                //loyality beginning balance
                if (data.HasLoyalityCalculationSucceeded)
                {
                    //loyality balance before
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportLoyalityDetail, Localizer.GetReportInvoiceLoyalityPointsBefore(data.LoyalityStartingBalance), PageWidth,
                    (l) =>
                    {
                        // Each loyalty label is drawn 2 units above the running height, and each
                        // row adds only CharHeight − 2. With CharHeight 20, the three lines sit at
                        // −2, 16 and 34, followed by two blank rows, for a total band height of
                        // 94.
                        l.TopF = loyalityHeight - 2;
                    }, Font, isExpression: false);
                    loyalityHeight += CharHeight - 2;
                    //loyality points new
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportLoyalityDetail, Localizer.GetReportInvoiceLoyalityPointsNew(data.LoyalityNewBalance), PageWidth,
                    (l) =>
                    {
                        l.TopF = loyalityHeight - 2;
                    }, Font, isExpression: false);
                    loyalityHeight += CharHeight - 2;
                    //loyality balance after
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportLoyalityDetail, Localizer.GetReportInvoiceLoyalityPointsAfter(data.LoyalityEndingBalance), PageWidth,
                    (l) =>
                    {
                        l.TopF = loyalityHeight - 2;
                    }, Font, isExpression: false);
                    loyalityHeight += CharHeight - 2;
                    ReportHelper.AddEmptyRow(reportLoyalityDetail, CharHeight);
                    loyalityHeight += CharHeight;
                    ReportHelper.AddEmptyRow(reportLoyalityDetail, CharHeight);
                    loyalityHeight += CharHeight;
                }
                else
                {
                    // When the loyalty calculation did not succeed, a single not-possible message
                    // replaces the three balance lines, followed by the same two blank rows.
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportLoyalityDetail, Localizer.GetReportInvoiceLoyalityPointsNotPossible(), PageWidth,
                    (l) =>
                    {
                        l.TopF = loyalityHeight - 2;
                    }, Font, isExpression: false);
                    loyalityHeight += CharHeight - 2;
                    ReportHelper.AddEmptyRow(reportLoyalityDetail, CharHeight);
                    loyalityHeight += CharHeight;
                    ReportHelper.AddEmptyRow(reportLoyalityDetail, CharHeight);
                    loyalityHeight += CharHeight;
                }
                reportLoyalityDetail.HeightF = loyalityHeight;
            }

            // Printed only when the option is on and at least one zero-value item was collected in
            // the constructor.
            if (displayFreeItemsSeperately && freeItems.Count != 0)
            {
                var freeItemsHeight = 0F;

                var (reportItem5, reportItem5Detail) = AddDetailReport(string.Empty, (detailReport) =>
                {
                    detailReport.DataSource = DataSource;
                    detailReport.DataMember = "Invoices";
                }, name: "paymentReportFooter", detailName: "paymentReportFooter");

                reportItem5.Level = 12;

                // The bold caption takes one row, then each item name takes one row. Two blank
                // rows are added after the list, so two items give a height of 5 × CharHeight.
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem5Detail, Localizer.GetReportInvoiceFreeItems(), PageWidth,
                    l =>
                {
                    l.TopF = freeItemsHeight - 2;
                }, new DXFont(Font, DXFontStyle.Bold), isExpression: false);

                freeItemsHeight += CharHeight;

                foreach (var freeItem in freeItems)
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(reportItem5Detail, freeItem.Name, PageWidth,
                        l =>
                        {
                            l.TopF = freeItemsHeight - 2;
                        }, Font, isExpression: false);
                    freeItemsHeight += CharHeight;
                }
                freeItemsHeight += CharHeight * 2;

                reportItem5Detail.HeightF = freeItemsHeight;
            }
        }

        /// <summary>
        /// Draws card-terminal slips starting at topF and returns the next free vertical position.
        /// PosTerminalSlip must be a JSON array. Each element that is a JSON object or array is
        /// read as a POSTerminalResponse. Any other element is printed as raw text, one label per
        /// line. Every drawn panel moves topF by its own height plus five blank rows.
        /// </summary>
        public virtual float AddPOSTransactionPanel(Band band, ReportInvoiceData data, float topF = 0)
        {
            // A JSON null array gives an empty list, so nothing is drawn and topF comes back
            // unchanged.
            var posObject = JsonSerializer.Deserialize<List<object>>(data.PosTerminalSlip!) ?? new List<object>();

            foreach (var item in posObject)
            {
                // Elements come back as JSON elements, so their text is either raw JSON (object or
                // array) or a plain value. The brace and bracket test picks between the two paths.
                var value = item.ToString() ?? string.Empty;
                if ((value.StartsWith("{") && value.EndsWith("}")) || (value.StartsWith("[") && value.EndsWith("]")))
                {
                    var posData = JsonSerializer.Deserialize<POSTerminalResponse>(item.ToString() ?? string.Empty);
                    // Responses without LocalPrint add no panel and leave topF unchanged.
                    if (posData != null && posData.LocalPrint)
                    {
                        var height = 0f;
                        var posContainer = posData!;
                        // A structured slip starts two rows below the current position. Inside the
                        // panel, height counts from zero.
                        topF += 2 * CharHeight;

                        var panel = ReportHelper.AddPanel(band, PageWidth, topF);

                        // The "C" card data source adds a contactless image before the text lines.
                        if (posContainer.CardDataSource == "C")
                        {
                            var contactlessImage = PosReportProvider.GetContactlessImage();
                            SizeF imageSize = PosReportProvider.GetImageSize(contactlessImage);

                            var pictureBox = new XRPictureBox()
                            {
                                Parent = band,
                                LeftF = 0,
                                WidthF = 10 * CharWidth,
                                Sizing = ImageSizeMode.StretchImage,
                                TopF = height,
                                HeightF = (CharWidth * 10) * (imageSize.Height / imageSize.Width),
                                CanGrow = false,
                                CanShrink = true,
                                ImageSource = contactlessImage,
                                ImageAlignment = ImageAlignment.TopCenter,
                                Padding = new PaddingInfo(0, 0, 0, 0, 96),
                                Font = new DXFont(panel.Font, DXFontStyle.Regular)
                            };
                            // Six rows are reserved for the image whatever its scaled height.
                            height += CharHeight * 6;

                            panel.Controls.Add(pictureBox);
                        }

                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, Localizer.GetReportInvoiceRecepitId() + ": " + posContainer.TransactionNumber, PageWidth,
                        (l) =>
                        {
                            // The receipt id label starts 20 cells from the right edge, on the
                            // same row as the card number. The card number label does not advance
                            // height, so both share one row.
                            l.LeftF = (CharCount - 20) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, false, false);
                        height += CharHeight;

                        if (!string.IsNullOrEmpty(posContainer.CardNumber))
                        {
                            // All but the last four characters are masked. "1234567812345678"
                            // prints as twelve x characters followed by 5678.
                            var cardNumber = new string('x', posContainer.CardNumber!.Length - 4) + posContainer.CardNumber.Substring(posContainer.CardNumber.Length - 4);
                            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, posContainer.CompanyName + ": " + cardNumber, PageWidth,
                            (l) =>
                            {
                                l.LeftF = 0;
                                l.Font = band.Font;
                                l.TopF = height;
                            }, false, false);
                        }

                        var transactionAmount = $"{POSTerminalHelper.GetTransactionAmount(posContainer.TransactionAmount1):n2} EUR";
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, transactionAmount, PageWidth,
                        (l) =>
                        {
                            // Right-aligns the amount by its character length. "12.50 EUR" has 9
                            // characters, so with CharCount 48 it starts at cell 39.
                            l.LeftF = (CharCount - transactionAmount.Length) * CharWidth;
                            l.Font = new DXFont(band.Font, DXFontStyle.Bold);
                            l.TopF = height;
                        }, false, false);
                        height += CharHeight;

                        // The date is printed as its first three character pairs joined by dots,
                        // and the time as two pairs. The time is only read when a date is present.
                        if (!string.IsNullOrEmpty(posContainer.TransactionDate))
                        {
                            ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"TID:{posContainer.TIDNumber} MID:{posContainer.MIDNumber}    {posContainer.TransactionDate!.Substring(0, 2)}.{posContainer.TransactionDate.Substring(2, 2)}.{posContainer.TransactionDate.Substring(4, 2)} {posContainer.TransactionTime!.Substring(0, 2)}: " +
                                $"{posContainer.TransactionTime.Substring(2, 2)}", PageWidth,
                            (l) =>
                            {
                                l.LeftF = 0;
                                l.Font = band.Font;
                                l.TopF = height;
                            }, false, false);
                            height += CharHeight;
                        }

                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"AID:{posContainer.EMVAID}      APN:{posContainer.CompanyName} ", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, false, false);
                        height += CharHeight;

                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, Localizer.GetReportInvoiceCode() + posContainer.FullResponseCode + "    AVT:" + posContainer.AuthorizationCode, PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, false, false);

                        // Transaction flags "01" and "02" print the approved text, and any other
                        // flag prints rejected. This label shares a row with the response code
                        // label, placed 10 cells from the right edge.
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, (new[] { "01", "02" }.Contains(posContainer.TransactionFlag)
                            ? Localizer.GetReportInvoiceApproved()
                            : Localizer.GetReportInvoiceRejected()) ?? "",
                        PageWidth,
                        (l) =>
                        {
                            l.LeftF = (CharCount - 10) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, false, false);
                        // Two rows are added here, one for the shared code and status row and one
                        // as trailing space inside the panel.
                        height += 2 * CharHeight;

                        ReportHelper.AddEmptyRow(panel, height);
                        panel.HeightF = height;
                        // The panel keeps its computed height and does not shrink to its content.
                        panel.CanShrink = false;
                        topF += panel.HeightF + 5 * CharHeight;
                    }
                }
                else
                {
                    // Plain-text elements are split on newline characters. Each piece becomes one
                    // full-width row, and empty lines still take a row.
                    var posSlip = (item.ToString() ?? string.Empty).Split('\n');

                    var panel = ReportHelper.AddPanel(band, PageWidth, topF);
                    var height = 0f;

                    foreach (var line in posSlip)
                    {
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, line, PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, false, false);
                        height += CharHeight;
                    }

                    ReportHelper.AddEmptyRow(panel, height);
                    panel.HeightF = height;
                    panel.CanShrink = false;
                    topF += panel.HeightF + 5 * CharHeight;
                }
            }

            return topF;
        }

        /// <summary>
        /// Lays out the footer blocks top to bottom with one running height. The blocks are
        /// terminal slips, distinct voucher clauses, the FURS panel, the footer description, the
        /// model's footer lines in Row order and an optional FURS barcode. The band height is set
        /// to the final total.
        /// </summary>
        public override void BuildFooter(ReportFooterBand band, PosReportModel model, ReportInvoiceData data, bool isHtml = false)
        {
            var height = 0F;
            // Text width used by the footer blocks: the page width minus both margins and another
            // 100 units.
            var width = this.PageWidth - ((int)(this.Margins.Left + this.Margins.Right) + 100);

            // Terminal slips need both fiscalization data display and a non-empty slip string.
            if (this.DisplayFiscalizationData && !string.IsNullOrEmpty(data.PosTerminalSlip))
            {
                height = this.AddPOSTransactionPanel(band, data, height);
            }

            if (data.Items.Where(w => !string.IsNullOrEmpty(w.VoucherClause)).Any())
            {
                // Each distinct non-empty voucher clause is printed once, even if several items
                // carry it.
                foreach (var voucherClause in data.Items.Where(w => !string.IsNullOrEmpty(w.VoucherClause)).Select(s => s.VoucherClause).Distinct())
                {
                    height = ReportHelper.AddDescription<ReportInvoiceData, ReportInvoiceItem>(band, width, voucherClause!, height);
                }
            }

            if (this.DisplayFiscalizationData)
            {
                height = AddFursPanelA4(band, data, this.Localizer, this.CharHeight, width, height);
            }

            if (!string.IsNullOrEmpty(data.FooterDescription))
            {
                // This helper's result is added to height, while the other blocks return the new
                // height directly.
                height += ReportHelper.AddFooterDescription<ReportInvoiceData, ReportInvoiceItem>(band, width, CharHeight, height, 1600);
            }

            // Footer lines print in ascending Row order. AddRowToFooter advances height by
            // reference.
            foreach (var row in model.FooterLines.OrderBy(o => o.Row))
            {
                this.AddRowToFooter(band, row, CharWidth, CharHeight, ref height);
            }

            if (this.DisplayFiscalizationData && model.FURSNumberBarCode)
            {
                // The barcode is only added when fiscalization data is shown and the model enables
                // the FURS number barcode.
                ReportHelper.AddInvoiceBarCodeA4<ReportInvoiceData, ReportInvoiceItem>(band, width, CharHeight, ref height, PosCountry);
            }

            // The band height matches the sum of all blocks, so nothing drawn above is clipped.
            band.HeightF = height;
        }
    }
}
