/*
 * Builds the header band of an XtraReports receipt or invoice in report points. BuildHeader is the
 * entry point: it lays out the configured header rows from top to bottom, then an optional
 * description panel, then a panel of document and customer data. It threads a running vertical
 * offset through each step and finally sets HeightF from it. Layout sizes come from the
 * constructor and are held in static properties. Label text is XtraReports expressions whose #NNN#
 * tokens go through ParseZenmerexFieldExpression, either directly or via ReportHelper.AddLabel.
 */
using DevExpress.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.UI;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using System;
using System.Drawing;
using System.Linq;
using static miteRen.Device.Common.Utilities.ReportHelper;

namespace miteRen.Device.Common.Reporting
{
    public class BaseReportHeader<T, TItem> : ReportHeaderBand
        where T : ReportBaseData<TItem>
        where TItem : ReportBaseItem
    {
        /// <summary>
        /// Only used to measure embedded images so their drawn height can follow the image's aspect
        /// ratio.
        /// </summary>
        private readonly IPosReportProvider PosReportProvider;

        /// <summary>
        /// HeightF starts at 0 and only gets its real value when BuildHeader finishes, so the band
        /// has no height until then.
        /// </summary>
        public BaseReportHeader(IPosReportProvider posReportProvider, CommonLocalizer localizer, Country country, DXFont font, float charWidth ,float charHeight, float pageWidth, float layoutWidth, bool dashedLine,bool boldText, int headerMode)
        {
            PosReportProvider = posReportProvider;
            Localizer = localizer;
            Country = country;

            HeightF = 0;

            Name = "ReportHeader";
            Visible = true;
            Font = font;
            CharWidth = charWidth;
            CharHeight = charHeight;
            PageWidth = pageWidth;
            LayoutWidth = layoutWidth;
            DashedLine = dashedLine;
            BoldText = boldText;
            HeaderMode = headerMode;
        }

        /// <summary>
        /// These four are static, so they are shared by every instance of the same closed generic
        /// type, and each constructor call overwrites the values the others read.
        /// </summary>
        private static float CharWidth { get; set; } 
        private static float CharHeight { get; set; }
        private static float PageWidth { get; set; } 
        private static float LayoutWidth { get; set; }

        /// <summary>
        /// When this is 0 or less, AddHeaderData falls back to PageWidth for both column
        /// calculations.
        /// </summary>
        public float HeaderDataWidth { get; set; }  // layout area width for header data (in report points)
        protected bool BoldText { get; set; } = false;
        /// <summary>
        /// A value of 1 selects the two-column layout in AddHeaderData; any other value stacks
        /// everything in one full-width column.
        /// </summary>
        private int HeaderMode { get; set; }
       /// <summary>
       /// This is an XtraReports expression in which #NNN# field tokens are resolved by
       /// ParseZenmerexFieldExpression.
       /// </summary>
       public string DocumentTitle { get; set; } = "'RAČUN ' + #001# + '-' + #006# + '-' + #013#";
        protected bool DashedLine { get; set; } = true;

        /// <summary>
        /// Steps must run in this order because each one starts at the bottom offset the previous
        /// one left in height.
        /// </summary>
        public void BuildHeader(BaseReportModel model, ReportBaseData<TItem> data)
        {
            float height = 0;

            //Header Rules
            foreach (var line in model.HeaderLines.OrderBy(o=>o.Row))
            {
                AddRowToHeader(line, ref height);
            }

            // The description panel is skipped entirely when HeaderDescription is null or empty,
            // so it takes no vertical space.
            if (!string.IsNullOrEmpty(data.HeaderDescription))
            {
                if (model.PaperType == PaperType.ROLLPAPER)
                {
                    // AddHeaderDescription returns the panel's own height, not its bottom edge,
                    // which is why it is added to height here.
                    height += AddHeaderDescription(height);
                }
                else
                {
                    // For paper other than roll paper, the description label gets a fixed width
                    // instead of keeping the width AddLabel gives it.
                    height += AddHeaderDescription(height, 1600);
                }
            }

            // The returned bottom position becomes the new height, so HeightF covers the rows,
            // the description and the data panel.
            height = AddHeaderData(data, height);

            // This must come after every block has been added, or the band would clip the later
            // controls.
            HeightF = height;
        }

        /// <summary>
        /// Columns are positioned by character cells: left = CharWidth × BeginIndex and width =
        /// CharWidth × Length, with a null value counting as 0. For example, BeginIndex 5 with a
        /// CharWidth of 10 gives a left edge of 50. The method always returns true.
        /// </summary>
        public bool AddRowToHeader(SegmentedLine line, ref float height)
        {
            foreach (var column in line.Cols)
            {
                DXFontStyle style = DXFontStyle.Regular;
                // Bold and underline combine into one style; a column with neither stays Regular.
                if (column.Settings.IsBold && column.Settings.IsUnderlined)
                    style = DXFontStyle.Bold | DXFontStyle.Underline;
                else if (column.Settings.IsBold)
                    style = DXFontStyle.Bold;
                else if (column.Settings.IsUnderlined)
                    style = DXFontStyle.Underline;

                // A column with no image data becomes a text label. A column with image data
                // becomes a picture box instead, never both.
                if (!column.Image.HasData())
                {
                    XRLabel lbl = new XRLabel
                    {
                        Parent = this,

                    };

                    lbl.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>(column.ColumnExpression)));

                    // Labels do not move height, so every text column in the row shares the same
                    // top edge.
                    lbl.TopF = height;
                    lbl.LeftF = CharWidth * (column.Settings.BeginIndex ?? 0);
                    lbl.CanShrink = false;
                    lbl.AutoWidth = false;
                    lbl.Multiline = column.Settings.AllowNewLine;
                    lbl.WidthF = CharWidth * (column.Settings.Length ?? 0);
                    // The height is one character line even when Multiline is on.
                    lbl.HeightF = CharHeight;
                    lbl.TextAlignment = GetAlignment(column.Settings.Alignment);
                    lbl.Font = new DXFont(Font, style);
                    lbl.Padding = new PaddingInfo(0, 0, 0, 0, 96F);
                    this.Controls.Add(lbl);
                }
                else
                {
                    var imageSource=new ImageSource(false, column.Image.Data);
                    var imageSize = PosReportProvider.GetImageSize(imageSource);


                    XRPictureBox xrImage = new XRPictureBox
                    {
                        Parent = this,
                        LeftF = CharWidth * (column.Settings.BeginIndex ?? 0),
                        WidthF = CharWidth * (column.Settings.Length ?? 0),
                        Sizing = ImageSizeMode.StretchImage,
                        TopF = height,

                        HeightF = CharWidth * (column.Settings.Length ?? 0) * (imageSize.Height / imageSize.Width),
                        CanGrow = false,
                        CanShrink = true,
                        ImageSource = imageSource,
                        ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.TopCenter,
                        Padding = new PaddingInfo(0, 0, 0, 0, 96F),
                        Font = new DXFont(Font, style),
                    };
                    // Unlike labels, an image advances height at once. Columns that come after it
                    // in the same row, and any separator line, therefore start below the image.
                    height += xrImage.HeightF;
                    this.Controls.Add(xrImage);
                }

                // A separator is drawn at the current height, after the column's own control, so
                // it lands below an image but level with a label.
                if (column.Settings.IsLine)
                {
                    if (DashedLine)
                    {
                        // The dashed variant is delegated to ReportHelper with the column's
                        // character length.
                        ReportHelper.AddLine(this, DashedLine, column.Settings.Length ?? 0, CharWidth, CharHeight, LayoutWidth, height);
                    }
                    else
                    {
                        // The solid variant always spans the full LayoutWidth, whatever the
                        // column's Length is.
                        XRLine xrLine = new XRLine
                        {
                            SizeF = new SizeF(LayoutWidth, 2),
                            Padding = new PaddingInfo(0, 0, 0, 0, 96F),
                            LineDirection = LineDirection.Slant,
                            AnchorVertical = VerticalAnchorStyles.None
                        };
                        this.Controls.Add(xrLine);
                        // TopF is set after the line is added to Controls, and sits 40 points
                        // below the current offset.
                        xrLine.TopF = height + 40F;
                    }
                }
            }

            // A row with no columns still gets an empty row, so blank header lines keep their
            // vertical space.
            if (!line.Cols.Any())
            {
                ReportHelper.AddEmptyRow(this, CharHeight, height);
            }

            // Every row, whatever it contains, adds one character height. An image row therefore
            // ends at image height plus CharHeight.
            height += CharHeight;
            return true;
        }

        /// <summary>
        /// Returns only the panel-relative height: one blank row plus the value AddLabel returns
        /// for the description label. The caller adds it to its own offset. The panel itself is
        /// placed at topF.
        /// </summary>
        public virtual float AddHeaderDescription(float topF = 0, float widthF = 0)
        {
            var panel = ReportHelper.AddPanel(this, PageWidth, topF);

            float height = 0;
            ReportHelper.AddEmptyRow(panel, CharHeight, height);
            height += CharHeight;

            height += ReportHelper.AddLabel<T, TItem>(panel, "#009#", PageWidth, l =>
            {
                l.TopF = height;
                l.Font = this.Font;
                l.TextAlignment = TextAlignment.MiddleCenter;
                l.CanGrow = true;

                // A widthF of 0 or less keeps the width AddLabel sets from PageWidth.
                if (widthF > 0)
                {
                    l.WidthF = widthF;
                }
            }, true);


            return height;
        }

        /// <summary>
        /// Supplies the localized captions built into the customer tax-id and buyer expressions in
        /// AddHeaderData.
        /// </summary>
        private readonly CommonLocalizer Localizer;
        /// <summary>
        /// Compared with the customer's country abbreviation, so a customer from another country
        /// gets an extra line.
        /// </summary>
        private readonly Country Country;

        /// <summary>
        /// The return value is topF plus the panel height, so it is the bottom edge of this block.
        /// The left width only narrows when HeaderDataWidth is set.
        /// </summary>
        public float AddHeaderData(ReportBaseData<TItem> data, float topF = 0)
        {
            bool hasCustomWidth = HeaderDataWidth > 0;
            float calcWidth = hasCustomWidth ? HeaderDataWidth : PageWidth;
            // The right column starts at 52% of the width used. For example, with PageWidth 500
            // and no HeaderDataWidth, the right column starts at 260 and is 240 wide, and left
            // labels get the full 500. With HeaderDataWidth 400, the right column starts at 208
            // and is 192 wide, and left labels get 208.
            float rightPosition = calcWidth * 0.52f;
            float calcLeftWidth = hasCustomWidth ? rightPosition : PageWidth;
            float calcRightWidth = calcWidth - rightPosition;

            var panel = ReportHelper.AddPanel(this, PageWidth, topF);

            // The height is relative to the panel. It starts with two blank rows above the data.
            float height = 0;
            ReportHelper.AddEmptyRow(panel, CharHeight, height);
            height += CharHeight;

            ReportHelper.AddEmptyRow(panel, CharHeight, height);
            height += CharHeight;

            // In this layout the right column holds the title, the branch or time line and the tax
            // id. Buyer lines go in the left column on the same three row tops.
            if (HeaderMode == 1)
            {
                float row1Top = height;
                ReportHelper.AddLabel<T, TItem>(panel, DocumentTitle, calcRightWidth, l =>
                {
                    DXFont boldFont = new DXFont(this.Font, DXFontStyle.Bold);
                    l.TopF = row1Top;
                    l.Font = boldFont;
                    // LocationFloat is set after TopF and also fixes the left edge at
                    // rightPosition, which places the label in the right column.
                    l.LocationFloat = new PointFloat(rightPosition, row1Top);
                }, true);
                height += CharHeight;

                float row2Top = height;
                // The four branches differ only in their tokens. #404# is chosen when
                // BranchOfficeCity is set, #258# when it is not, and PrintTime switches between
                // #041# and #040#.
                if (data.PrintTime)
                {
                    if (!string.IsNullOrEmpty(data.Company.BranchOfficeCity))
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#404# + ': ' + #041#", calcRightWidth, l =>
                        {
                            l.TopF = row2Top;
                            l.Font = this.Font;
                            l.LocationFloat = new PointFloat(rightPosition, row2Top);
                        }, true);
                    }
                    else
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#258# + ': ' + #041#", calcRightWidth, l =>
                        {
                            l.TopF = row2Top;
                            l.Font = this.Font;
                            l.LocationFloat = new PointFloat(rightPosition, row2Top);
                        }, true);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(data.Company.BranchOfficeCity))
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#404# + ': ' + #040#", calcRightWidth, l =>
                        {
                            l.TopF = row2Top;
                            l.Font = this.Font;
                            l.LocationFloat = new PointFloat(rightPosition, row2Top);
                        }, true);
                    }
                    else
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#258# + ': ' + #040#", calcRightWidth, l =>
                        {
                            l.TopF = row2Top;
                            l.Font = this.Font;
                            l.LocationFloat = new PointFloat(rightPosition, row2Top);
                        }, true);
                    }
                }
                height += CharHeight;

                float row3Top = height;
                // The customer block needs a Customer object and a CustomerId that is neither
                // empty nor "0". The expressions also test #003# at render time, and they yield
                // null when their fields are empty.
                if (data.Customer != null && !string.IsNullOrEmpty(data.CustomerId) && data.CustomerId != "0")
                {
                    ReportHelper.AddLabel<T, TItem>(panel, $"Iif((#003# != '') AND ((#202# != '') OR (#207# != '')), Iif(#206# == true, '{Localizer.GetReportInvoiceVATId()} ' + #207#, '{Localizer.GetReportInvoiceTaxNumber()} ' + #202#), null)", calcRightWidth, l =>
                    {
                        l.TopF = height;
                        l.Font = this.Font;
                        l.LocationFloat = new PointFloat(rightPosition, row3Top);
                    }, true);
                    // The three left-column buyer labels reuse row1Top, row2Top and row3Top, so
                    // they sit beside the title, branch and tax-id lines. Only one row is added to
                    // height because they share rows that already exist.
                    ReportHelper.AddLabel<T, TItem>(panel, "Iif((#003# != '') AND (#203# != '') , '" + $"{Localizer.GetReportInvoiceBuyer()} " + "' + #203#, null)", calcLeftWidth, l =>
                    {
                        l.TopF = row1Top;
                        l.Font = this.Font;
                        l.TextAlignment = TextAlignment.MiddleLeft;
                    }, true);
                    ReportHelper.AddLabel<T, TItem>(panel, "Iif((#003# != '') AND (#204# != ''), '     : ' + #204#, null)", calcLeftWidth, l =>
                    {
                        l.TopF = row2Top;
                        l.Font = this.Font;
                        l.TextAlignment = TextAlignment.MiddleLeft;
                    }, true);
                    ReportHelper.AddLabel<T, TItem>(panel, "Iif((#003# != '') AND (#205# != ''), '     : ' + #205# + ' ' + #208#, null)", calcLeftWidth, l =>
                    {
                        l.TopF = row3Top;
                        l.Font = this.Font;
                        l.TextAlignment = TextAlignment.MiddleLeft;
                    }, true);
                    height += CharHeight;
                }

                // The country line is added below the others only when the customer's country
                // abbreviation differs from this header's country code. A null Customer or Country
                // skips it.
                if (data.Customer != null && data.Customer.Country != null && !Country.GetCode().Equals(data.Customer.Country.Abbreviation))
                {
                    ReportHelper.AddLabel<T, TItem>(panel, "'     : ' + #209#", calcLeftWidth, l =>
                    {
                        l.TopF = height;
                        l.Font = this.Font;
                        l.TextAlignment = TextAlignment.MiddleLeft;
                    }, true);
                    height += CharHeight;
                }
            }
            else
            {
                
                // In the single-column layout every label spans PageWidth, and each line advances
                // height on its own.
                ReportHelper.AddLabel<T, TItem>(panel, DocumentTitle, PageWidth, l =>
                {
                    DXFont boldFont = new DXFont(this.Font, DXFontStyle.Bold);
                    l.TopF = height;
                    l.Font = boldFont;
                }, true);
                height += CharHeight;

                if (data.PrintTime)
                {
                    if (!string.IsNullOrEmpty(data.Company.BranchOfficeCity))
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#404# + ': ' + #041#", PageWidth, l =>
                        {
                            l.TopF = height;
                            l.Font = this.Font;
                        }, true);
                    }
                    else
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#258# + ': ' + #041#", PageWidth, l =>
                        {
                            l.TopF = height;
                            l.Font = this.Font;
                        }, true);
                    }

                }
                else
                {
                    if (!string.IsNullOrEmpty(data.Company.BranchOfficeCity))
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#404# + ': ' + #040#", PageWidth, l =>
                        {
                            l.TopF = height;
                            l.Font = this.Font;
                        }, true);
                    }
                    else
                    {
                        ReportHelper.AddLabel<T, TItem>(panel, "#258# + ': ' + #040#", PageWidth, l =>
                        {
                            l.TopF = height;
                            l.Font = this.Font;
                        }, true);
                    }

                }
                height += CharHeight;

                if (data.Customer != null && !string.IsNullOrEmpty(data.CustomerId) && data.CustomerId != "0")
                {
                    // Here the tax id, the buyer and the two detail lines each take their own row,
                    // so this block adds four character heights. In the two-column layout the same
                    // block adds only one.
                    ReportHelper.AddLabel<T, TItem>(panel, $"Iif((#003# != '') AND ((#202# != '') OR (#207# != '')), Iif(#206# == true, '{Localizer.GetReportInvoiceVATId()} ' + #207#, '{Localizer.GetReportInvoiceTaxNumber()} ' + #202#), null)", PageWidth, l =>
                    {
                        l.TopF = height;
                        l.Font = this.Font;
                    }, true);
                    height += CharHeight;
                    ReportHelper.AddLabel<T, TItem>(panel, "Iif((#003# != '') AND (#203# != '') , '" + $"{Localizer.GetReportInvoiceBuyer()} " + "' + #203#, null)", PageWidth, l =>
                    {
                        l.TopF = height;
                        l.Font = this.Font;
                    }, true);
                    height += CharHeight;
                    ReportHelper.AddLabel<T, TItem>(panel, "Iif((#003# != '') AND (#204# != ''), '     : ' + #204#, null)", PageWidth, l =>
                    {
                        l.TopF = height;
                        l.Font = this.Font;
                    }, true);
                    height += CharHeight;
                    ReportHelper.AddLabel<T, TItem>(panel, "Iif((#003# != '') AND (#205# != ''), '     : ' + #205# + ' ' + #208#, null)", PageWidth, l =>
                    {
                        l.TopF = height;
                        l.Font = this.Font;
                    }, true);
                    height += CharHeight;
                }

                if((data.Customer != null) && (data.Customer.Country != null) && !Country.GetCode().Equals(data.Customer.Country.Abbreviation))
                {
                    ReportHelper.AddLabel<T, TItem>(panel, "'     : ' + #209#", PageWidth, l =>
                    {
                        l.TopF = height;
                        l.Font = this.Font;
                    }, true);
                    height += CharHeight;
                }
            }

            // A closing blank row comes before the panel height is fixed, so the band ends with
            // spacing below the data.
            ReportHelper.AddEmptyRow(panel, CharHeight, height);
            height += CharHeight;

            topF += height;
            panel.HeightF = height;
            return topF;
        }
    }
}
