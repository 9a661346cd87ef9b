using miteRen.Common.Enumerations;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Utilities;
using miteRen.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DevExpress.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting.Drawing;

namespace miteRen.Device.Common.Utilities
{
    public static partial class ReportHelper
    {


        private static int CharCount
        {
            get; set;
        }
        private static float CharWidth
        {
            get; set;
        }
        private static float CharHeight
        {
            get; set;
        }

        public static DevExpress.XtraPrinting.Drawing.ImageSource GetContactless()
        {
            var assembly = Assembly.Load("miteRen.Device.Common");
            var resources = assembly.GetManifestResourceNames().Where(w => w.Contains("png")).ToArray();
            DXImage img = null;
            if (assembly != null)
            {
                var stream = assembly.GetManifestResourceStream(resources.First());
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        img = DXImage.FromStream(stream);
                    }
                }
            }
            return new DevExpress.XtraPrinting.Drawing.ImageSource(img);
        }


        public static GroupFooterBand AddReportGroupFooter(this XtraReport report)
        {
            var groupFooter = new GroupFooterBand
            {
                Dpi = 254F,
                HeightF = 0,
                Name = "ReportFooter",
                Visible = true,
                Font = report.Font,
            };
            report.Bands.Add(groupFooter);

            return groupFooter;
        }

        public static DevExpress.XtraPrinting.TextAlignment GetAlignment(Align alignment)
        {
            DevExpress.XtraPrinting.TextAlignment retVal = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            switch (alignment)
            {
                case Align.Center:
                    retVal = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                    break;
                case Align.Right:
                    retVal = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                    break;
                default:
                    break;
            }
            return retVal;
        }

        public static void BuildItems<T, TItem>(this DetailBand band, PosReportModel model)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {
            var height = 0f;
            foreach (var line in model.ItemLines.OrderBy(o => o.Row))
            {
                band.AddRowToItems<T, TItem>(line, ref height);
            }
            band.HeightF = height;
        }

        private static void BuildItemCaptions(this ReportHeaderBand band, PosReportModel model, ref float height)
        {
            foreach (var line in model.ItemLines.OrderBy(o => o.Row))
            {
                band.AddItemCaptions(line, ref height);
            }

            band.HeightF = height;
        }

        public static void AddEmptyRow(this Band band, float height)
        {
            var emtpyRow = new XRLabel { Parent = band, Text = " ", TopF = height, LeftF = 0, CanShrink = false, AutoWidth = false, WidthF = 0, HeightF = CharHeight };
            band.Controls.Add(emtpyRow);
        }

        public static void AddEmptyRow(this Band band, float charHeight, float height)
        {
            var emptyRow = new XRLabel { Parent = band, Text = " ", TopF = height, LeftF = 0, CanShrink = false, AutoWidth = false, WidthF = 0, HeightF = charHeight };
            band.Controls.Add(emptyRow);
        }

        public static void AddEmptyRow(this XRPanel panel, float height)
        {
            var emtpyRow = new XRLabel { Parent = panel, Text = " ", TopF = height, LeftF = 0, CanShrink = false, AutoWidth = false, WidthF = 0, HeightF = CharHeight };
            panel.Controls.Add(emtpyRow);
        }

        public static void AddEmptyRow(this XRPanel panel, float charHeight, float height)
        {
            var emtpyRow = new XRLabel { Parent = panel, Text = " ", TopF = height, LeftF = 0, CanShrink = false, AutoWidth = false, WidthF = 0, HeightF = charHeight };
            panel.Controls.Add(emtpyRow);
        }

        public static (DetailReportBand DetailReport, DetailBand Detail) AddDetailReport(this DetailReportBand report, string dataSourceMemberName, Action<DetailReportBand> setupDetailReportBand, Action<DetailBand> setupDetail = null, string name = "DetailReport", string detailName = "DetailReportDetail")
        {
            var detailReportBand1 = new DetailReportBand
            {
                Parent = report,
                Dpi = 254F,
                HeightF = 0F,
                Level = 0,
                Name = name,
                Visible = true,
                DataSource = report.DataSource,
                DataMember = !string.IsNullOrEmpty(dataSourceMemberName) ? report.DataMember + "." + dataSourceMemberName : report.DataMember,
                Font = report.Font,
                Padding = report.Padding
            };

            if (string.IsNullOrEmpty(detailName))
            {
                detailName = detailReportBand1.Name + "Detail";
            }

            var detailBand1 = new DetailBand
            {
                Parent = detailReportBand1,
                Dpi = 254F,
                HeightF = 0F,
                Name = detailName,
                Visible = true,
                Font = report.Font,
                Padding = report.Padding
            };

            detailReportBand1.Bands.Add(detailBand1);

            report.Bands.Add(detailReportBand1);

            setupDetailReportBand?.Invoke(detailReportBand1);
            setupDetail?.Invoke(detailBand1);

            return (detailReportBand1, detailBand1);
        }

        public static void AddItemCaptions(this ReportHeaderBand band, SegmentedLine line, ref float height)
        {
            if (band != null)
            {
                foreach (var p in line.Cols)
                {
                    DXFontStyle style = DXFontStyle.Regular;

                    if (p.Settings.IsBold && p.Settings.IsUnderlined)
                    {
                        style = DXFontStyle.Bold | DXFontStyle.Underline;
                    }
                    else
                    {
                        if (p.Settings.IsBold)
                        {
                            style = DXFontStyle.Bold;
                        }
                        else if (p.Settings.IsUnderlined)
                        {
                            style = DXFontStyle.Underline;
                        }
                    }

                    var label = new XRLabel
                    {
                        Parent = band,
                        Text = p.Settings.Caption,
                        TopF = height,
                        LeftF = CharWidth * p.Settings.BeginIndex.GetValueOrDefault(0),
                        AutoWidth = false,
                        CanGrow = true,
                        Multiline = p.Settings.AllowNewLine,
                        WordWrap = p.Settings.AllowNewLine,
                        WidthF = CharWidth * p.Settings.Length.GetValueOrDefault(0),
                        HeightF = height,
                        TextAlignment = ReportHelper.GetAlignment(p.Settings.Alignment),
                        Font = new DXFont(band.Font, style),
                        Padding = new PaddingInfo
                        {
                            Left = 0,
                            Top = 0,
                            Right = 0,
                            Bottom = 0,
                            Dpi = 96F
                        }
                    };
                    band.Controls.Add(label);
                }
                if (!line.Cols.Any())
                {
                    ReportHelper.AddEmptyRow(band, height);
                }
                height += CharHeight;
                
            }
        }

        public static void AddRowToItems<T, TItem>(this DetailBand band, SegmentedLine line, ref float height)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {
            if (band != null)
            {
                foreach (var p in line.Cols)
                {
                    DXFontStyle style = DXFontStyle.Regular;

                    if (p.Settings.IsBold && p.Settings.IsUnderlined)
                    {
                        style = DXFontStyle.Bold | DXFontStyle.Underline;
                    }
                    else
                    {
                        if (p.Settings.IsBold)
                        {
                            style = DXFontStyle.Bold;
                        }
                        else if (p.Settings.IsUnderlined)
                        {
                            style = DXFontStyle.Underline;
                        }
                    }

                    var label = new XRLabel
                    {
                        Parent = band,
                        ExpressionBindings = {
                            new ExpressionBinding("Text", ParseZenmerexFieldExpression<T,TItem>(p.ColumnExpression, true))
                        },
                        TopF = height,
                        LeftF = CharWidth * p.Settings.BeginIndex.GetValueOrDefault(0),
                        AutoWidth = false,
                        CanGrow = true,
                        Multiline = p.Settings.AllowNewLine,
                        WordWrap = p.Settings.AllowNewLine,
                        WidthF = CharWidth * p.Settings.Length.GetValueOrDefault(0),
                        HeightF = 0.1f,
                        TextAlignment = ReportHelper.GetAlignment(p.Settings.Alignment),
                        Font = new DXFont(band.Font, style),
                        Padding = new PaddingInfo
                        {
                            Left = 0,
                            Top = 0,
                            Right = 0,
                            Bottom = 0,
                            Dpi = 96F
                        }
                    };
                    band.Controls.Add(label);
                }
                if (!line.Cols.Any())
                {
                    ReportHelper.AddEmptyRow(band, height);
                }
                height += CharHeight + 0.1F;
            }
        }

        public static ReportFooterBand AddReportFooter(this XtraReport report)
        {
            var reportFooter = new ReportFooterBand
            {
                Dpi = 254F,
                HeightF = 0,
                Name = "ReportFooter",
                Visible = true,
                Font = report.Font,
                Parent = report
            };
            report.Bands.Add(reportFooter);

            return reportFooter;
        }

        public static PageFooterBand AddPageFooter(this XtraReport report)
        {
            var pageFooter = new PageFooterBand { WidthF = 1600};
            var pageInfo = new XRPageInfo { WidthF = 630 - (report.Margins.Right / 10f), PageInfo = PageInfo.NumberOfTotal, TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomRight, Format = "{0}/{1}" };
            pageFooter.Controls.Add(pageInfo);
            report.Bands.Add(pageFooter);
            return pageFooter;
        }
        public static void AddEmptyDetail(this XtraReport report)
        {

            DetailBand detailBand1 = new DetailBand
            {
                Parent = report,
                Dpi = 254F,
                HeightF = 0F,
                Name = "DetailBand",
                Visible = false
            };

            report.Bands.Add(detailBand1);
        }

        public static string GetQRCodeData(string zoi, string vat, DateTime invoiceDate)
        {
            var decimalvalue = ZOIHelper.ZOI2DecimalString(zoi);
            StringBuilder sb = new StringBuilder($"{decimalvalue}{vat}{invoiceDate:yyMMddHHmmss}");
            int cs = 0;
            for (int i = 0; i < sb.Length; i++)
            {
                cs = cs + int.Parse(sb[i].ToString());
            }
            sb.Append(cs % 10);

            return sb.ToString();
        }

        public static float AddFooterDescription<T, TItem>(this Band band, int pageWidth, float charHeight, float topF = 0, float widthF = 0, bool isHTML = false, T data = null)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {
            var panel = band.AddPanel(pageWidth, topF);

            float height = 0;

            panel.AddEmptyRow(charHeight, height);
            height += charHeight;
            if (isHTML)
            {
                panel.AddRichText<T, TItem>("#008#", pageWidth, (l) =>
                {
                    l.TopF = height;
                    l.Font = band.Font;
                    l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                    if (widthF > 0)
                    {
                        l.WidthF = widthF;
                    }
                }, isExpression: true, isDetail: false, data);
            }
            else
            {
                panel.AddLabel<T, TItem>("#008#", pageWidth, l =>
                {
                    l.TopF = height;
                    l.Font = band.Font;
                    l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                    if (widthF > 0)
                    {
                        l.WidthF = widthF;
                    }
                }, true, false);
            }
            height += charHeight;
            panel.AddEmptyRow(charHeight, height);
            height += charHeight;

            return height;
        }

        public static float AddDescription<T, TItem>(this Band band, float pageWidth, string text, float topF = 0) where T : ReportBaseData<TItem>
        where TItem : ReportBaseItem
        {
            var panel = band.AddPanel(pageWidth, topF);

            float height = 0;

            panel.AddLabel<T, TItem>(text, pageWidth, l =>
            {
                l.TopF = height;
                l.Font = band.Font;
                l.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            }, false);
            height += CharHeight;
            panel.AddEmptyRow(height);
            height += CharHeight;

            return height;
        }

        public static XRPanel AddPanel(this Band band, float pageWidth, float topF = 0)
        {
            var panel = new XRPanel
            {
                Parent = band,
                TopF = topF,
                WidthF = pageWidth,
                HeightF = 0,
                ProcessNullValues = DevExpress.XtraReports.UI.ValueSuppressType.SuppressAndShrink,
                CanShrink = true,
                CanGrow = true,
                Font = new DevExpress.Drawing.DXFont(band.Font, DXFontStyle.Regular),
                Padding = new PaddingInfo
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0,
                    Dpi = 96F
                }
            };
            band.Controls.Add(panel);

            return panel;
        }

        public static void AddLabel<T, TItem>(this Band band, string textOrExpression, float pageWidth, Action<XRLabel> labelSettings, bool isExpression = true, bool isDetail = false)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {

            var label = new XRLabel
            {
                Parent = band,
                WidthF = Math.Min(pageWidth, band.Bounds.Width - 100),
                HeightF = 0,
                ProcessNullValues = DevExpress.XtraReports.UI.ValueSuppressType.SuppressAndShrink,
                CanShrink = true,
                AutoWidth = false,
                Font = new DXFont(band.Font, DXFontStyle.Regular),
                Padding = new PaddingInfo
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0,
                    Dpi = 96F
                }
            };

            if (isExpression)
            {
                label.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>(textOrExpression, isDetail)));
            }
            else
            {
                label.Text = textOrExpression;
            }

            if (labelSettings != null)
            {
                labelSettings(label);
            }

            band.Controls.Add(label);

        }

        public static void AddLabel<T, TItem>(this Band band, string textOrExpression, float pageWidth, Action<XRLabel> labelSettings, DXFont font, bool isExpression = true, bool isDetail = false)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {

            var label = new XRLabel
            {
                Parent = band,
                WidthF = Math.Min(pageWidth, band.Bounds.Width - 100),
                HeightF = 0,
                ProcessNullValues = DevExpress.XtraReports.UI.ValueSuppressType.SuppressAndShrink,
                CanShrink = true,
                AutoWidth = false,
                Font = font,
                Padding = new PaddingInfo
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0,
                    Dpi = 96F
                }
            };

            if (isExpression)
            {
                label.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>(textOrExpression, isDetail)));
            }
            else
            {
                label.Text = textOrExpression;
            }

            if (labelSettings != null)
            {
                labelSettings(label);
            }

            band.Controls.Add(label);

        }

        public static float AddLabel<T, TItem>(this XRPanel panel, string textOrExpression, float pageWidth, Action<XRLabel> labelSettings, DXFont font, bool isExpression = true, bool isDetail = false)
            where T : ReportBaseData<TItem>
          where TItem : ReportBaseItem
        {

            var label = new XRLabel
            {
                Parent = panel,
                WidthF = pageWidth,
                HeightF = 0,
                ProcessNullValues = DevExpress.XtraReports.UI.ValueSuppressType.SuppressAndShrink,
                CanShrink = true,
                AutoWidth = false,
                Font = font,
                Padding = new PaddingInfo
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0,
                    Dpi = 96F
                }
            };

            if (isExpression)
            {
                label.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>(textOrExpression, isDetail)));
            }
            else
            {
                label.Text = textOrExpression;
            }

            if (labelSettings != null)
            {
                labelSettings(label);
            }

            panel.Controls.Add(label);

            return label.HeightF;
        }

        public static float AddLabel<T, TItem>(this XRPanel panel, string textOrExpression, float pageWidth, Action<XRLabel> labelSettings, bool isExpression = true, bool isDetail = false)
            where T : ReportBaseData<TItem>
          where TItem : ReportBaseItem
        {

            var label = new XRLabel
            {
                Parent = panel,
                WidthF = pageWidth,
                HeightF = 0,
                ProcessNullValues = DevExpress.XtraReports.UI.ValueSuppressType.SuppressAndShrink,
                CanShrink = true,
                AutoWidth = false,
                Font = new DXFont(panel.Font, DXFontStyle.Regular),
                Padding = new PaddingInfo
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0,
                    Dpi = 96F
                }
            };

            if (isExpression)
            {
                label.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>(textOrExpression, isDetail)));
            }
            else
            {
                label.Text = textOrExpression;
            }

            if (labelSettings != null)
            {
                labelSettings(label);
            }

            panel.Controls.Add(label);

            return label.HeightF;
        }

        public static float AddRichText<T, TItem>(this XRPanel panel, string textOrExpression, float pageWidth, Action<XRRichText> labelSettings, bool isExpression = true, bool isDetail = false, T data = null)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {

            var label = new XRRichText
            {
                Parent = panel,
                WidthF = pageWidth,
                HeightF = 0,
                ProcessNullValues = DevExpress.XtraReports.UI.ValueSuppressType.SuppressAndShrink,
                CanShrink = true,
                Font = new DXFont(panel.Font, DXFontStyle.Bold),
                Padding = new PaddingInfo
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0,
                    Dpi = 96F
                },
                Html = ReportHelper.GetFieldValue<T, TItem>(textOrExpression, data)
            };

            if (labelSettings != null)
            {
                labelSettings(label);
            }

            panel.Controls.Add(label);

            return label.HeightF;
        }

        public static void AddDetailReportHeaderFooter(this DetailReportBand band, PosReportModel model)
        {

            var headerBand = new ReportHeaderBand
            {
                Dpi = 254F,
                HeightF = 0,
                Name = "DetailReportHeader",
                Visible = true,
                Parent = band,
                Font = band.Parent.Font
            };

            var footerBand = new ReportFooterBand
            {
                Dpi = 254F,
                HeightF = 0,
                Name = "DetailReportFooter",
                Visible = true,
                Parent = band,
                Font = band.Parent.Font
            };

            var height = 0f;
            if (model.ItemSeperatorLine)
            {
                headerBand.AddLine();
                height += CharHeight;
                footerBand.AddLine();
                footerBand.HeightF = CharHeight;
            }

            if (model.PrintItemCaptions)
            {
                headerBand.BuildItemCaptions(model, ref height);
                if (model.ItemSeperatorLine)
                {
                    height += CharHeight;
                    headerBand.AddEmptyRow(height);
                    headerBand.AddLine(height);
                }
            }


            band.Bands.Add(headerBand);
            headerBand.HeightF = height;
            band.Bands.Add(footerBand);
        }

        public static (GroupHeaderBand Header, GroupFooterBand Footer) AddDetailReportHeaderFooter(this DetailReportBand band)
        {
            var headerBand = new GroupHeaderBand
            {
                Dpi = 254F,
                HeightF = 0,
                Name = "DetailReportHeader",
                Visible = true,
                Parent = band,
                Font = band.Parent.Font,
                GroupUnion = GroupUnion.WholePage,
                KeepTogether = true
            };

            var footerBand = new GroupFooterBand
            {
                Dpi = 254F,
                HeightF = 0,
                Name = "DetailReportFooter",
                Visible = true,
                Parent = band,
                Font = band.Parent.Font,
                KeepTogether = true
            };

            var height = 0f;

            band.Bands.Add(headerBand);
            headerBand.HeightF = height;
            band.Bands.Add(footerBand);
            footerBand.HeightF = height;

            return (headerBand, footerBand);
        }

        public static void AddInvoiceBarCode<T, TItem>(this Band band, int pageWidth, float charHeight, ref float height, Country country)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {
            band.AddEmptyRow(charHeight, height);
            height += charHeight;

            var barCode = new XRBarCode
            {
                Dpi = 254F,
                LocationFloat = new DevExpress.Utils.PointFloat(pageWidth * 0.15F, height),
                Name = "barCodeInvoice",
                WidthF = pageWidth * 0.7F,
                HeightF = 120,
                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true
            };

            barCode.StylePriority.UsePadding = false;
            barCode.Padding = new PaddingInfo
            {
                Left = 0,
                Top = 0,
                Right = 0,
                Bottom = 0,
                Dpi = 254
            };
         
            if (country == Country.BosniaHerzegovina)
            {
                barCode.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>("#001# + '-' +#006# + '-' + #013# + '-' + #017#")));
            }
            else if (country == Country.Montenegro)
            {
                barCode.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>("#013# + '-' +#001# + '-' + #006# + '-' + #017#")));
            }
            

            barCode.Symbology = new Code128Generator() { CharacterSet = Code128Charset.CharsetAuto };
            barCode.AutoModule = true;
            barCode.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
            barCode.ShowText = false;
            height += barCode.HeightF;
            band.Controls.Add(barCode);
        }

        public static void AddInvoiceBarCodeA4<T, TItem>(this Band band, int pageWidth, float charHeight, ref float height, Country country)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {
            band.AddEmptyRow(charHeight, height);
            height += charHeight;

            var barCode = new XRBarCode
            {
                Dpi = 254F,
                LocationFloat = new DevExpress.Utils.PointFloat(pageWidth * 0.15F, height),
                Name = "barCodeInvoice",
                WidthF = pageWidth * 0.5F,
                HeightF = 120,
                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                CanGrow = true
            };

            barCode.StylePriority.UsePadding = false;
            barCode.Padding = new PaddingInfo
            {
                Left = (int)165F,
                Top = 0,
                Right = 0,
                Bottom = 0,
                Dpi = 254
            };

            if (country == Country.BosniaHerzegovina)
            {
                barCode.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>("#001# + '-' +#006# + '-' + #013# + '-' + #017#")));
            }
            else if (country == Country.Montenegro)
            {
                barCode.ExpressionBindings.Add(new ExpressionBinding("Text", ParseZenmerexFieldExpression<T, TItem>("#013# + '-' +#001# + '-' + #006# + '-' + #017#")));
            }
            


            barCode.Symbology = new Code128Generator() { CharacterSet = Code128Charset.CharsetAuto };
            barCode.AutoModule = true;
            barCode.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
            barCode.ShowText = false;
            height += barCode.HeightF;
            band.Controls.Add(barCode);
        }

        public static string ParseZenmerexFieldExpression<T, TItem>(string expression, bool returnFieldName = false)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {
            var expressions = GetFieldCodes(expression);
            if (!expressions.Any())
            {
                return expression;
            }

            StringBuilder sb = new StringBuilder(expression);

            foreach (var fieldCode in expressions)
            {
                var field = ReportFieldsReflectionHelper.GetFieldByCode(fieldCode.OutputKeyCode.ToString(), typeof(T), null);
                if (field == null)
                {
                    sb.Replace(fieldCode.OriginalExpression, "''");
                }
                else
                {
                    string fieldFormat = fieldCode.OutputFormat.Length > 0 ? fieldCode.OutputFormat.ToString() : field.Metadata.DefaultDisplayFormat;

                    if (!string.IsNullOrEmpty(fieldFormat))
                    {
                        var newExpression = $"FormatString('{{0:{fieldFormat.Replace("N", "#")}}}', {GetFieldAsExpression(!returnFieldName ? field.Metadata.FieldNamePath : field.Metadata.FieldOrParamName)})";

                        if (!string.IsNullOrEmpty(field.Metadata.DefaultDisplayAffix))
                        {
                            sb.Append($"+ '{field.Metadata.DefaultDisplayAffix}'");
                        }
                        sb.Replace(fieldCode.OriginalExpression, newExpression);
                    }
                    else
                    {
                        var newExpression = "FormatString('{0}', " + GetFieldAsExpression(!returnFieldName ? field.Metadata.FieldNamePath : field.Metadata.FieldOrParamName) + ")";
                        if (!string.IsNullOrEmpty(field.Metadata.DefaultDisplayAffix))
                        {
                            sb.Append($"+ '{field.Metadata.DefaultDisplayAffix}'");
                        }
                        sb.Replace(fieldCode.OriginalExpression, newExpression);
                    }
                }

            }

            return sb.ToString();
        }

        public static string GetFieldValue<T, TItem>(string expression, T data)
            where T : ReportBaseData<TItem>
            where TItem : ReportBaseItem
        {
            var expressions = GetFieldCodes(expression);
            if (!expressions.Any())
            {
                return expression;
            }

            var field = expressions.FirstOrDefault();
            if (field != null)
            {
                var f = ReportFieldsReflectionHelper.GetFieldByCode(field.OutputKeyCode.ToString(), typeof(T), null);
                var prop = f != null ? typeof(T).GetProperty(f.Metadata.FieldNamePath) : null;
                if (prop != null && data != null)
                {
                    return prop.GetValue(data)?.ToString() ?? string.Empty;
                }
            }
            return string.Empty;
        }

        private static string GetFieldAsExpression(string fieldExpression)
        {
            if (!fieldExpression.StartsWith("["))
            {
                fieldExpression = "[" + fieldExpression + "]";
            }
            return fieldExpression ?? "";
        }

        private static ReportParsedFieldExpression[] GetFieldCodes(string expr)
        {
            var ret = new List<ReportParsedFieldExpression>();

            var parsedExpression = new ReportParsedFieldExpression();
            var opened = false;
            var formating = false;

            int index = -1;

            foreach (var c in expr)
            {
                index++;
                //close
                if (c == '#' && opened)
                {
                    opened = false;
                    formating = false;
                    parsedExpression.EndIndex = index;
                    ret.Add(parsedExpression);
                }
                //open
                else if (c == '#' && !opened)
                {
                    opened = true;
                    parsedExpression = new ReportParsedFieldExpression
                    {
                        StartIndex = index
                    };
                }
                else if (c == '!' && opened)
                {
                    formating = true;
                }
                else if (opened && !formating)
                {
                    parsedExpression.OutputKeyCode.Append(c);
                }
                else if (opened && formating)
                {
                    parsedExpression.OutputFormat.Append(c);
                }
            }

            return ret.ToArray();
        }

        public static void AddLine(this DetailBand detailBand, bool dashedLine, int charCount, float charWidth, float charHeight, float pageWidth, float topF)
        {
            if (dashedLine)
            {
                detailBand.AddDashedLine(charCount, charWidth, charHeight, topF);
            }
            else
            {
                detailBand.AddLine(0f, topF, pageWidth);
            }
        }

        public static void AddLine(this Band detailBand, bool dashedLine, int charCount, float charWidth, float charHeight, float pageWidth, float topF)
        {
            if (dashedLine)
            {
                detailBand.AddDashedLine(charCount, charWidth, charHeight, topF);
            }
            else
            {
                detailBand.AddLine(0f, topF, pageWidth);
            }
        }

        public static void AddLine(this Band band, float start, float topF, float width)
        {
            var line = new XRLine
            {
                LocationF = new System.Drawing.PointF(start, topF),
                SizeF = new System.Drawing.SizeF(width, 2),
                Padding = new PaddingInfo
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0,
                    Dpi = 96F
                },
                LineDirection = LineDirection.Horizontal,
                AnchorVertical = VerticalAnchorStyles.Top
            };
            band.Controls.Add(line);
        }

        public static void AddLine(this Band band, float TopF = 0)
        {
            for (int i = 0; i < CharCount; i++)
            {
                XRLabel label = new XRLabel
                {
                    Parent = band,
                    Text = "-",
                    TopF = TopF,
                    LeftF = i * CharWidth,
                    CanShrink = false,
                    Multiline = false,
                    WordWrap = false,
                    WidthF = CharWidth,
                    HeightF = CharHeight,
                    Font = new DXFont(band.Parent.Font, DXFontStyle.Regular),
                    TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter
                };

                band.Controls.Add(label);
            }
        }

        public static void AddLine(this Band band, int charCount, float charWidth, float charHeight, float TopF = 0)
        {
            for (int i = 0; i < charCount; i++)
            {
                XRLabel label = new XRLabel
                {
                    Parent = band,
                    Text = "-",
                    TopF = TopF,
                    LeftF = i * charWidth,
                    CanShrink = false,
                    Multiline = false,
                    WordWrap = false,
                    WidthF = charHeight,
                    HeightF = charHeight,
                    Font = new DXFont(band.Parent.Font, DXFontStyle.Regular),
                    TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter
                };

                band.Controls.Add(label);
            }
        }

        public static float AddLineA4(this Band band, float TopF = 0, float widthF = 0, bool skupaj = false, float leftF = 0f, float lineOffset = 0f)
        {
            var height = skupaj ? CharHeight : 1f;
            var label = new XRLabel
            {
                Parent = band,
                Text = skupaj ? "SKUPAJ" : "",
                TopF = TopF,
                LeftF = leftF,
                CanShrink = false,
                Multiline = false,
                WordWrap = false,
                WidthF = 200f,
                HeightF = height,
                Font = new DXFont(band.Parent.Font, DXFontStyle.Regular),
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter
            };

            var line = new XRLine
            {
                TopF = TopF - lineOffset,
                Parent = band,
                WidthF = skupaj ? widthF - 200f : widthF,
                LeftF = skupaj ? leftF + 200f : leftF,
                HeightF = 1f,
                LineWidth = 1f,
                LineStyle = DevExpress.Drawing.DXDashStyle.Solid
            };

            if (skupaj)
            {
            band.Controls.Add(label);
            }
            band.Controls.Add(line);
            return height;
        }

        private static void AddDashedLine(this Band band, int charCount, float charWidth, float charHeight, float TopF = 0)
        {
            for (int i = 0; i < charCount; i++)
            {
                XRLabel label = new XRLabel
                {
                    Parent = band,
                    Text = "-",
                    TopF = TopF,
                    LeftF = i * charWidth,
                    CanShrink = false,
                    Multiline = false,
                    WordWrap = false,
                    WidthF = charHeight,
                    HeightF = charHeight,
                    Font = new DXFont(band.Parent.Font, DXFontStyle.Regular),
                    TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter
                };

                band.Controls.Add(label);
            }
        }
    }
}
