/*
 * Builds a receipt or invoice layout on a DevExpress XtraReport, sized for roll paper or A4. The
 * constructors store language, country and print options, create the localizer, then call
 * InitializeReport to choose the paper and tenths-of-a-millimetre units and SetMeasurments to
 * derive page width, margins, a fitted font and the width and height of one character cell. The
 * Build and Add methods then append bands laid out on that character grid. Discount, tax,
 * reverse-tax, return-fee and payment sections become detail reports ordered by Level, and further
 * methods add footer rows, fiscal panels and QR codes. Most later methods read CharWidth,
 * CharHeight, Font and the margins, so these must be set first.
 */
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.UI;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Common.Localization.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using System.Drawing;
using DevExpress.Utils;
using miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Common.Localization;

namespace miteRen.Device.Common.Reporting;

/// <summary>
/// T and TData are both ReportBaseData of TItem. TData types the detail bands built here, while T
/// types the expressions parsed for footer rows, QR codes and the return-fee section.
/// </summary>
public abstract class BaseReport<T, TItem, TData> : XtraReport where T : ReportBaseData<TItem> where TItem : ReportBaseItem where TData : ReportBaseData<TItem>
{
    /// <summary>
    /// The data handed to each detail report that AddDetailReport builds.
    /// </summary>
    protected abstract TData Data { get; set; }

    protected Language ReportLanguage { get; private set; }

    protected Country PosCountry { get; private set; }
    protected IPosReportProvider PosReportProvider { get; private set; }

    private IZenmerexStringLocalizerFactory LocalizerFactory { get; set; }

    /// <summary>
    /// Built once per report for ReportLanguage's culture; the section headings read their text
    /// from it.
    /// </summary>
    protected CommonLocalizer Localizer { get; init; }

    /// <summary>
    /// Characters per printed line, taken from the model; columns are placed as multiples of
    /// CharWidth within this count.
    /// </summary>
    protected int CharCount { get; set; } = 0;
    /// <summary>
    /// Width of one character cell in tenths of a millimetre, set by SetMeasurments.
    /// </summary>
    protected float CharWidth { get; set; } = 0.0f;
    /// <summary>
    /// Row height used by the bands and labels built here, set to 0.4 of the font's measured text
    /// height.
    /// </summary>
    protected float CharHeight { get; set; } = 0.0f;
    protected bool DashedLine { get; set; } = true;
    protected bool BoldText { get; set; } = false;
    /// <summary>
    /// Handed unchanged to the header band built by AddReportHeader.
    /// </summary>
    protected int HeaderMode { get; set; } = 0;
    /// <summary>
    /// Tenths of a millimetre per centimetre: CmToReportUnit multiplies by it and ReportUnitToCm
    /// divides by it, so 2 cm becomes 200.
    /// </summary>
    protected decimal ConversionFactor { get; } = 100M;
    /// <summary>
    /// Overwritten by SetMeasurments with the page width on roll paper and 630 on A4, then passed
    /// to detail reports and separator lines.
    /// </summary>
    protected int LayoutWidth { get; private set; } = 1800;
    protected bool DisplayFreeItemsSeperately { get; set; } = false;
    protected virtual bool DisplayFiscalizationData => true;

    /// <summary>
    /// Characters available to the summary sections (discounts, taxes, payment). It equals
    /// CharCount unless a derived report narrows it, which moves their right-aligned amount columns
    /// to the left.
    /// </summary>
    protected virtual int SummaryCharCount => CharCount;

    /// <summary>
    /// By default this defers to the model's flag, and derived reports can override it.
    /// </summary>
    protected virtual bool ShouldDisplayDiscountSection(PosReportModel model)
    {
        return model.DisplayDiscountSection;
    }

    /// <summary>
    /// The full constructor applies the line, bold and free-item options before the shared setup.
    /// SetMeasurments later replaces the bold font set here, and bold survives only because GetFont
    /// and the A4 size override both read BoldText.
    /// </summary>
    public BaseReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, BaseReportModel model, Country country, Language reportLanguage, bool dashedLine, bool boldText, bool displayFreeItemsSeperately)
    {
        DashedLine = dashedLine;
        BoldText = boldText;
        if (BoldText)
        {
            Font = new DXFont(Font, DXFontStyle.Bold);
        }
        DisplayFreeItemsSeperately = displayFreeItemsSeperately;
        PosReportProvider = posReportProvider;
        LocalizerFactory = localizerFactory;
        ReportLanguage = reportLanguage;
        PosCountry = country;
        // The localizer is created before InitializeReport runs, so an override of that method can
        // already use Localizer.
        var localizer = new JsonStringLocalizer<CommonTempLocalizationLoader>(LocalizerFactory, ReportLanguage.GetCultureId());
        Localizer = new CommonLocalizer(localizer);
        // InitializeReport is virtual and is called from this constructor, so an override runs
        // before a derived class's constructor body and cannot rely on fields that body sets. It
        // also sets ReportUnit before SetMeasurments writes sizes in tenths of a millimetre.
        InitializeReport(model);
        SetMeasurments(model);
    }

    /// <summary>
    /// The short constructor does the same setup and leaves DashedLine true, BoldText false and
    /// DisplayFreeItemsSeperately false at their defaults.
    /// </summary>
    public BaseReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, BaseReportModel model, Country country, Language reportLanguage)
    {
        PosReportProvider = posReportProvider;
        LocalizerFactory = localizerFactory;
        ReportLanguage = reportLanguage;
        PosCountry = country;
        var localizer = new JsonStringLocalizer<CommonTempLocalizationLoader>(LocalizerFactory, ReportLanguage.GetCultureId());
        Localizer = new CommonLocalizer(localizer);
        InitializeReport(model);
        SetMeasurments(model);
    }

    /// <summary>
    /// Sets only the paper and the units; every size is filled in later by SetMeasurments. The base
    /// version returns true unconditionally.
    /// </summary>
    public virtual bool InitializeReport(BaseReportModel model)
    {
        Name = model.ReportName;
        // Roll paper uses a custom paper kind whose width SetMeasurments takes from the model, and
        // any other paper type falls back to portrait A4.
        if (model.PaperType == PaperType.ROLLPAPER)
        {
            PaperKind = DXPaperKind.Custom;
            RollPaper = true;
        }
        else
        {
            PaperKind = DXPaperKind.A4;
            RollPaper = false;
        }
        // Sizes in this report are in tenths of a millimetre, which is why millimetre values from
        // the model are multiplied by 10.
        ReportUnit = ReportUnit.TenthsOfAMillimeter;
        Landscape = false;
        // Report padding is zeroed; the 96 is the DPI in which the padding values are given.
        Padding = new PaddingInfo(0, 0, 0, 0, 96F);
        return true;
    }

    /// <summary>
    /// Derives the character grid from the model. For example, roll paper 80 mm wide with 2 mm side
    /// margins and 48 characters gives PageWidth 800, a usable width of 760 and a CharWidth of
    /// about 15.83.
    /// </summary>
    public void SetMeasurments(BaseReportModel model)
    {
        if (model.PaperType == PaperType.ROLLPAPER)
        {
            PageWidth = (int)(model.ReportWidthInMM * 10);
            LayoutWidth = PageWidth;
            // A zero page height leaves PageHeight as it was, so the height is set only when the
            // model supplies one.
            if (model.ReportPageHeightInMM != 0)
            {
                PageHeight = (int)(model.ReportPageHeightInMM * 10);
            }
            Margins = new DXMargins(Convert.ToSingle(model.MarginLeftInMM * 10), Convert.ToSingle(model.MarginRightInMM * 10), Convert.ToSingle(model.MarginTopInMM * 10), Convert.ToSingle(model.MarginBottomInMM * 10));
            CharCount = model.ReportLineCharCount;
            CharWidth = (PageWidth - Margins.Left - Margins.Right) / (model.ReportLineCharCount);
            // The font is fitted to the space between the margins, so that a full line of
            // ReportLineCharCount characters spans it.
            Font = GetFont(PageWidth - (int)(Margins.Left) - (int)(Margins.Right), model.ReportLineCharCount);
            float textHeight = PosReportProvider.GetTextHeight(Font);
            // CharHeight is 0.4 of the text height measured for the final font, and each section
            // row below uses it.
            CharHeight = textHeight * 0.4f;
        }
        else
        {
            // On A4, PageWidth comes from the paper kind rather than the model, and LayoutWidth is
            // a fixed 630.
            LayoutWidth = 630;
            // The left margin gets an extra 20 mm on top of the model's value, so a 10 mm left
            // margin becomes 300 tenths.
            Margins = new DXMargins(Convert.ToSingle((20 + model.MarginLeftInMM) * 10), Convert.ToSingle(model.MarginRightInMM * 10), Convert.ToSingle(model.MarginTopInMM * 10), Convert.ToSingle(model.MarginBottomInMM * 10));
            CharCount = model.ReportLineCharCount;
            // Here CharWidth uses the model's ReportWidthInMM rather than PageWidth. For example,
            // 210 mm with margins of 300 and 100 tenths and 80 characters gives (2100 - 300 - 100)
            // / 80 = 21.25.
            CharWidth = (((int)(model.ReportWidthInMM * 10)) - Margins.Left - Margins.Right) / (model.ReportLineCharCount);
            Font = GetFont((int)(model.ReportWidthInMM * 10) - (int)(Margins.Left) - (int)(Margins.Right), model.ReportLineCharCount);
            // A configured point size replaces the fitted size. It keeps the fitted font's name
            // and takes bold or regular from BoldText, and CharHeight below is measured from this
            // final font.
            if (model.ReportFontSizeInPoints.HasValue)
            {
                Font = new DXFont(Font.Name, model.ReportFontSizeInPoints.Value, BoldText ? DXFontStyle.Bold : DXFontStyle.Regular);
            }
            float textHeight = PosReportProvider.GetTextHeight(Font);
            CharHeight = textHeight * 0.4f;
        }
    }

    /// <summary>
    /// Finds the largest monospace size at which a run of charCount dashes still fits in width. It
    /// grows from 1 pt in 0.1 pt steps, so a 48-char line that first overflows at 9.3 pt returns
    /// 9.2 pt, the last size that was measured to fit. If anything throws, it
    /// retries once, then falls back to the first installed font. A charCount of 0 or less gives an
    /// empty string, whose width never exceeds width, so the loop would not end.
    /// </summary>
    protected virtual DXFont GetFont(int width, int charCount, bool first = true)
    {
        try
        {
            DXFont testFont = new DXFont("Roboto Mono", 1, DXFontStyle.Bold);
            string text = "-".PadLeft(charCount, '-');
            float currentWidth = MeasureTextWidth(text, testFont, width);
            DXFont bestFont = testFont;
            while (currentWidth <= width)
            {
                bestFont = testFont;
                // The size grows before the measurement, so bestFont always holds the last size
                // that fit.
                testFont = new DXFont(testFont.Name, testFont.Size + 0.1f, DXFontStyle.Bold);
                currentWidth = MeasureTextWidth(text, testFont, width);
            }
            // Sizes are measured in bold; the returned font keeps the size that was found and
            // switches to regular when BoldText is off.
            return new DXFont(bestFont.Name, bestFont.Size, BoldText ? DXFontStyle.Bold : DXFontStyle.Regular);
        }
        catch
        {
            // On the retry first is false, so a second failure goes to the fallback font instead
            // of recursing again.
            if (first)
            {
                return GetFont(width, charCount, false);
            }
            else
            {
                // The fallback repeats the same search with the first font the repository lists,
                // and an exception thrown here is not caught.
                DXFont testFont = new DXFont(DXFontRepository.Instance.GetFonts().First().Name, 1F, DXFontStyle.Bold);
                string text = "-".PadLeft(charCount, '-');
                float currentWidth = MeasureTextWidth(text, testFont, width);
                DXFont bestFont = testFont;
                while (currentWidth <= width)
                {
                    bestFont = testFont;
                    testFont = new DXFont(testFont.Name, testFont.Size + 0.1f, DXFontStyle.Bold);
                    currentWidth = MeasureTextWidth(text, testFont, width);
                }
                return new DXFont(bestFont.Name, bestFont.Size, BoldText ? DXFontStyle.Bold : DXFontStyle.Regular);
            }
        }
    }

    /// <summary>
    /// Measures in millimetres and multiplies by 10, giving tenths of a millimetre to compare with
    /// the width in GetFont.
    /// </summary>
    protected virtual float MeasureTextWidth(string text, DXFont font, int pWidth)
    {
        return BrickGraphics.MeasureString(text, font, pWidth, new DXStringFormat(), DXGraphicsUnit.Millimeter).Width * 10;
    }

    /// <summary>
    /// The header width is the space inside the margins less 100 tenths. The header is appended to
    /// Bands and also returned so that callers can fill it.
    /// </summary>
    public virtual BaseReportHeader<T, TItem> AddReportHeader()
    {
        BaseReportHeader<T, TItem> header = new BaseReportHeader<T, TItem>(PosReportProvider, Localizer, PosCountry, Font, CharWidth, CharHeight, PageWidth - (Margins.Left + Margins.Right) - 100, LayoutWidth, DashedLine, BoldText, HeaderMode);

        Bands.Add(header);
        return header;
    }

    /// <summary>
    /// Creates a detail report and its single detail band from the report's current Font, grid and
    /// Data, so it must run after SetMeasurments. Both are attached before the callbacks run, which
    /// means the callbacks see an attached band. An empty detailName derives the band's name from
    /// the detail report's name, so a report named "X" gets a band named "XDetail".
    /// </summary>
    public (DetailReportBand detailReport, DetailBand detailBand) AddDetailReport(string dataSourceMemberName, Action<DetailReportBand>? setupDetailReportBand = null, Action<DetailBand>? setupDetail = null, string name = "DetailReport", string detailName = "DetailReportDetail")
    {
        BaseReportDetail<TData, TItem> detailReport = new BaseReportDetail<TData, TItem>(this, name, DataSource, dataSourceMemberName, DataMember, Font, Padding, CharCount, CharWidth, CharHeight, LayoutWidth, Data, DashedLine, BoldText, DisplayFreeItemsSeperately, true);
        if (string.IsNullOrEmpty(detailName))
        {
            detailName = $"{detailReport.Name}Detail";
        }
        BaseDetailBand detailBand = new BaseDetailBand(detailReport, detailName, Font, Padding);
        detailReport.Bands.Add(detailBand);
        Bands.Add(detailReport);
        if (setupDetailReportBand != null)
        {
            setupDetailReportBand(detailReport);
        }
        if (setupDetail != null)
        {
            setupDetail(detailBand);
        }
        return (detailReport, detailBand);
    }

    /// <summary>
    /// Builds the discount section as three stacked detail reports at Levels 2, 3 and 4: a row with
    /// the value before discount, one row per discount, then a separator. The header and footer
    /// bind to the report's own DataSource and DataMember through the callback, while the middle
    /// one passes the member name Discounts. VATLiable picks which field token fills each amount.
    /// </summary>
    public virtual void BuildDiscounts(bool VATLiable)
    {
        int writeCharCount = SummaryCharCount;
        // Labels take the full page width when the summary uses every character; otherwise they
        // stop where the 14-character amount column starts. For example, a SummaryCharCount of 40
        // gives 26 character widths.
        float labelWidth = writeCharCount == CharCount ? PageWidth : CharWidth * (writeCharCount - 14);
        var detailReport = AddDetailReport(
            "",
            d =>
            {
                d.DataSource = DataSource;
                d.DataMember = DataMember;
            },
            null,
            name: "DiscountReportHeader", detailName: "DiscountDetailHeader");
        // DevExpress prints sibling detail reports in Level order, so these numbers fix where each
        // section lands relative to the others built here.
        detailReport.detailReport.Level = 2;
        string message = Localizer.GetReportInvoiceValueWithoutDiscount();
        DetailBand priceWithoutVATDetailBand = detailReport.detailBand;
        ReportHelper.AddLabel<TData, TItem>(priceWithoutVATDetailBand, message, labelWidth, l =>
        {
            l.TopF = 0;
        }, Font, true);
        // The amount column is the last 14 characters of the summary width and is right-aligned,
        // so amounts end at the summary's right edge.
        ReportHelper.AddLabel<TData, TItem>(priceWithoutVATDetailBand, VATLiable ? "#025#" : "#014#", CharWidth * 14, l =>
        {
            l.TopF = 0;
            l.Font = Font;
            l.LeftF = CharWidth * (writeCharCount - 14);
            l.WidthF = CharWidth * 14;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true);
        priceWithoutVATDetailBand.HeightF = CharHeight;
        //write discounts
        var discounts = AddDetailReport(
            "Discounts", 
            null,
            null,
            name: "DiscountReport", detailName: "DiscountDetail");
        discounts.detailReport.Level = 3;
        DetailBand discountsDetailBand = discounts.detailBand;
        //discounts header

        ReportHelper.AddLabel<TData, TItem>(discountsDetailBand, Localizer.GetReportInvoiceDiscount("#306#"), labelWidth, null, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(discountsDetailBand, VATLiable ? "#305#" : "#304#", CharWidth * 14, l =>
        {
            l.LeftF = CharWidth * (writeCharCount - 14);
            l.WidthF = CharWidth * 14;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        discountsDetailBand.HeightF = CharHeight;
        var footerDetail = AddDetailReport(
            "",
            d =>
            {
                d.DataSource = DataSource;
                d.DataMember = DataMember;
            },
            null,
            name: "DiscountReportFooter", detailName: "DiscountReportFooter");
        footerDetail.detailReport.Level = 4;
        var discountFooterDetailBand = footerDetail.detailBand;
        discountFooterDetailBand.HeightF = CharHeight;
        // DashedLine and writeCharCount are passed so that the separator matches the summary width
        // and the chosen line style.
        ReportHelper.AddLine(discountFooterDetailBand, DashedLine, writeCharCount, CharWidth, CharHeight, LayoutWidth, CharHeight);
        discountFooterDetailBand.HeightF = CharHeight;
    }

    /// <summary>
    /// Builds the VAT table at Levels 5 to 7: a heading row, one row per entry of Taxes, and a
    /// separator. Narrow roll paper (45 mm or less, or fewer than 35 summary characters) uses a
    /// 5-character rate column and short headings. The rest of the line is split into three equal
    /// amount columns.
    /// </summary>
    public virtual void BuildTaxes()
    {
        int writeCharCount = SummaryCharCount;
        bool shortLegacy = RollPaper && (PageWidth <= 450 || writeCharCount < 35);
        int vatColumnWidth = shortLegacy ? 5 : 6;
        // Three equal columns follow the rate column, rounded down. With 48 characters, a rate
        // column of 6 and a width of 14, the columns start at 6, 20 and 34 and end at 48. With 40
        // characters the width is 11, which leaves the last character blank.
        int width = (int)(Math.Floor((decimal)(writeCharCount - vatColumnWidth) / 3));
        var detailReport = AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = DataMember;
        },
            null,
            name: "taxReportHeader", detailName: "taxDetailHeader");
        detailReport.detailReport.Level = 5;
        DetailBand taxDetailRepeatHeaderDetailBand = detailReport.detailBand;
        //vat headers
        ReportHelper.AddLabel<TData, TItem>(taxDetailRepeatHeaderDetailBand, Localizer.GetReportCommonVAT(), PageWidth, l =>
        {
            l.LeftF = 0;
            l.WidthF = vatColumnWidth * CharWidth;
            l.TextAlignment = TextAlignment.MiddleLeft;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(taxDetailRepeatHeaderDetailBand, shortLegacy ? Localizer.GetReportCommonPriceWithVATShort() : Localizer.GetReportCommonPriceWithVAT(), PageWidth, l =>
        {
            l.LeftF = vatColumnWidth * CharWidth;
            l.WidthF = width * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(taxDetailRepeatHeaderDetailBand, Localizer.GetReportCommonVATBase(), PageWidth, l =>
        {
            l.LeftF = (width + vatColumnWidth) * CharWidth;
            l.WidthF = width * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(taxDetailRepeatHeaderDetailBand, shortLegacy ? Localizer.GetReportCommonVATAmountShort() : Localizer.GetReportCommonVATAmount(), PageWidth, l =>
        {
            l.LeftF = (2 * width + vatColumnWidth) * CharWidth;
            l.WidthF = width * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        taxDetailRepeatHeaderDetailBand.HeightF = CharHeight;
        //vat repeatheader done
        var taxReport = AddDetailReport("Taxes", null, null, name: "taxReport", detailName: "taxDetail");
        taxReport.detailReport.Level = 6;
        DetailBand taxDetailBand = taxReport.detailBand;
        // Each data row repeats the heading's column geometry exactly, so values line up under
        // their headings.
        ReportHelper.AddLabel<TData, TItem>(taxDetailBand, "#311#", PageWidth, l =>
        {
            l.LeftF = 0;
            l.WidthF = vatColumnWidth * CharWidth;
            l.TextAlignment = TextAlignment.MiddleLeft;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(taxDetailBand, "#312#", PageWidth, l =>
        {
            l.LeftF = vatColumnWidth * CharWidth;
            l.WidthF = width * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(taxDetailBand, "#313#", PageWidth, l =>
        {
            l.LeftF = (width + vatColumnWidth) * CharWidth;
            l.WidthF = width * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(taxDetailBand, "#314#", PageWidth, l =>
        {
            l.LeftF = (2 * width + vatColumnWidth) * CharWidth;
            l.WidthF = width * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        taxDetailBand.HeightF = CharHeight;
        var footerDetail = AddDetailReport(
            "",
            d =>
            {
                d.DataSource = DataSource;
                d.DataMember = DataMember;
            },
            null,
            name: "taxReportFooter", detailName: "taxReportFooter");
        footerDetail.detailReport.Level = 7;
        var taxDetailFooterDetailBand = footerDetail.detailBand;
        ReportHelper.AddLine(taxDetailFooterDetailBand, DashedLine, writeCharCount, CharWidth, CharHeight, LayoutWidth, CharHeight);
        taxDetailFooterDetailBand.HeightF = CharHeight;
    }

    /// <summary>
    /// Reverse-charge VAT table. It uses the same Levels 5 to 8 as BuildTaxes and BuildReturnFee,
    /// so the print order between them when more than one is built is decided by DevExpress. The
    /// columns start at fixed offsets (10 characters, then width + 10) rather than following the
    /// VAT column.
    /// </summary>
    public virtual void BuildReverseTaxes()
    {
        int writeCharCount = SummaryCharCount;
        // With 48 summary characters the width is 14, so the amount columns start at 10, 24 and
        // 38, each 9 characters wide, ending at 47.
        int width = (int)(Math.Floor((decimal)(writeCharCount - 6) / 3));
        // This is the same narrow-paper test as in BuildTaxes, but here it only chooses the
        // shorter headings; the rate column stays 6 characters wide.
        bool shortLegacy = RollPaper && (PageWidth <= 450 || writeCharCount < 35);
        //reverse vat headers
        var detailReport = AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = DataMember;
        },
            null,
            name: "reverseTaxReportHeader", detailName: "reverseTaxDetailHeader");
        detailReport.detailReport.Level = 5;
        DetailBand reverseTaxDetailRepeatHeaderDetailBand = detailReport.detailBand;
        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailRepeatHeaderDetailBand, Localizer.GetReportCommonVAT(), PageWidth, l =>
        {
            l.LeftF = 0;
            l.WidthF = 6 * CharWidth;
            l.TextAlignment = TextAlignment.MiddleLeft;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailRepeatHeaderDetailBand, shortLegacy ? Localizer.GetReportCommonPriceWithVATShort() : Localizer.GetReportCommonPriceWithVAT(), PageWidth, l =>
        {
            l.LeftF = 10 * CharWidth;
            l.WidthF = (width - 5) * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailRepeatHeaderDetailBand, Localizer.GetReportCommonVATBase(), PageWidth, l =>
        {
            l.LeftF = (width + 10) * CharWidth;
            l.WidthF = (width - 5) * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailRepeatHeaderDetailBand, shortLegacy ? Localizer.GetReportCommonVATAmountShort() : Localizer.GetReportCommonVATAmount(), PageWidth, l =>
        {
            l.LeftF = (2 * width + 10) * CharWidth;
            l.WidthF = (width - 5) * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        reverseTaxDetailRepeatHeaderDetailBand.HeightF = CharHeight;
        //vat repeatheader done
        //reverse tax header

        var reverseTaxReport = AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = DataMember;
        },
            null,
            name: "reverseTaxNoteReportHeader", detailName: "reverseTaxNoteDetailHeader");
        // A note row at Level 6 holds the clause text and spans CharCount rather than the summary
        // width.
        reverseTaxReport.detailReport.Level = 6;
        DetailBand reverseTaxNoteDetailBand = reverseTaxReport.detailBand;
        ReportHelper.AddLabel<TData, TItem>(reverseTaxNoteDetailBand, Localizer.GetReportDeliveryNoteClause76a(), PageWidth, l =>
        {
            l.LeftF = 0;
            l.WidthF = CharCount * CharWidth;
            l.TextAlignment = TextAlignment.MiddleLeft;
            l.HeightF = CharHeight;
        }, Font, true, true);
        reverseTaxNoteDetailBand.HeightF = CharHeight;

        // Rows come from the ReverseTaxes member, and its Level 7 is set after the labels below.
        var reverseTaxTaxDetail = AddDetailReport("ReverseTaxes", null, null, name: "reverseTaxReport", detailName: "reverseTaxDetail");
        DetailBand reverseTaxDetailBand = reverseTaxTaxDetail.detailBand;

        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailBand, Localizer.GetReportDeliveryNoteClause76aItem(), PageWidth, l =>
        {
            l.LeftF = 0;
            // This 30-char item label overlaps the first amount column, which starts at character
            // 10.
            l.WidthF = 30 * CharWidth;
            l.TextAlignment = TextAlignment.MiddleLeft;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailBand, "#312#", PageWidth, l =>
        {
            l.LeftF = 10 * CharWidth;
            l.WidthF = (width - 5) * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailBand, "#313#", PageWidth, l =>
        {
            l.LeftF = (width + 10) * CharWidth;
            l.WidthF = (width - 5) * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        ReportHelper.AddLabel<TData, TItem>(reverseTaxDetailBand, "#314#", PageWidth, l =>
        {
            l.LeftF = (2 * width + 10) * CharWidth;
            l.WidthF = (width - 5) * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        reverseTaxDetailBand.HeightF = CharHeight;
        reverseTaxTaxDetail.detailReport.Level = 7;
        var reverseTaxFooterDetail = AddDetailReport(
            "",
            d =>
            {
                d.DataSource = DataSource;
                d.DataMember = DataMember;
            },
            null,
            name: "reverseTaxReportFooter", detailName: "reverseTaxReportFooter");
        // BuildReturnFee's section uses Level 8 as well.
        reverseTaxFooterDetail.detailReport.Level = 8;
        var taxDetailFooterDetailBand = reverseTaxFooterDetail.detailBand;
        ReportHelper.AddLine(taxDetailFooterDetailBand, DashedLine, writeCharCount, CharWidth, CharHeight, LayoutWidth, CharHeight);
        taxDetailFooterDetailBand.HeightF = CharHeight;
    }

    /// <summary>
    /// Builds the amount-due row at Level 9 and its separator at Level 10, so it follows every
    /// other section built here.
    /// </summary>
    public virtual void BuildForPayment()
    {
        int writeCharCount = SummaryCharCount;
        var detailReport = AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = DataMember;
        },
            null,
            name: "sumReportHeader", detailName: "sumDetailHeader");
        detailReport.detailReport.Level = 9;
        DetailBand sumDetailRepeatHeaderDetailBand = detailReport.detailBand;
        ReportHelper.AddLabel<TData, TItem>(sumDetailRepeatHeaderDetailBand, Localizer.GetReportInvoiceForPayment(), PageWidth, l =>
        {
            l.LeftF = 0;
            l.WidthF = 30 * CharWidth;
            l.TextAlignment = TextAlignment.MiddleLeft;
            l.HeightF = CharHeight;
        }, Font, true, true);

        ReportHelper.AddLabel<TData, TItem>(sumDetailRepeatHeaderDetailBand, "#015#", PageWidth, l =>
        {
            // The label takes the first 30 characters and the amount takes the rest, so 48 summary
            // characters leave 18 for the amount.
            l.LeftF = 30 * CharWidth;
            l.WidthF = (writeCharCount - 30) * CharWidth;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);
        sumDetailRepeatHeaderDetailBand.HeightF = CharHeight;

        var footerDetail = AddDetailReport(
            "",
            d =>
            {
                d.DataSource = DataSource;
                d.DataMember = DataMember;
            },
            null,
            name: "sumReportFooter", detailName: "sumReportFooter");
        footerDetail.detailReport.Level = 10;
        var sumFooterDetailBand = footerDetail.detailBand;
        ReportHelper.AddLine(sumFooterDetailBand, DashedLine, writeCharCount, CharWidth, CharHeight, LayoutWidth, CharHeight);
        sumFooterDetailBand.HeightF = CharHeight;
    }

    /// <summary>
    /// Appends an empty report footer of zero height. Dpi 254 makes its sizes tenths of a
    /// millimetre, like the rest of the report, and the label it holds is hidden and spans the
    /// content width.
    /// </summary>
    public virtual ReportFooterBand AddReportFooterA4()
    {
        var footerBand = new ReportFooterBand()
        {
            Dpi = 254f,
            HeightF = 0f,
            Name = "ReportFooter",
            Visible = true,
            Font = Font,
            Parent = this
        };

        Bands.Add(footerBand);

        var lastPageLabel = new XRLabel
        {
            Dpi = 254f,
            Text = "Last Page Footer",
            Name = "LastPageFooter",
            Visible = false,
            Font = Font,
            BoundsF = new RectangleF(0f, 0f, PageWidth - Margins.Left - Margins.Right, 58f)
        };
        footerBand.Controls.Add(lastPageLabel);
        return footerBand;
    }

    /// <summary>
    /// Lays out one footer line from its columns on the character grid at the running height, then
    /// advances height by one row. BeginIndex and Length are character counts, and null counts as
    /// 0. It returns true whether or not a footer is given, and a null footer adds nothing and
    /// leaves height unchanged.
    /// </summary>
    protected bool AddRowToFooter(ReportFooterBand footer, SegmentedLine line, float charWidth, float charHeight, ref float height)
    {
        if (footer != null)
        {
            foreach (var curColumn in line.Cols)
            {
                // Bold comes from the column or from BoldText, and underline is combined with it:
                // bold plus underlined gives Bold | Underline, while underline alone gives
                // Underline.
                var fontSettings = DXFontStyle.Regular;
                if (curColumn.Settings.IsBold || BoldText)
                {
                    if (curColumn.Settings.IsUnderlined)
                    {
                        fontSettings = DXFontStyle.Bold | DXFontStyle.Underline;
                    }
                    else
                    {
                        fontSettings = DXFontStyle.Bold;
                    }
                }
                else if (curColumn.Settings.IsUnderlined)
                {
                    fontSettings = DXFontStyle.Underline;
                }
                // A column without image data becomes a text label bound to its parsed expression,
                // and a column with image data becomes a picture box.
                if (!curColumn.Image.HasData())
                {
                    XRLabel invoiceValueLabel = new XRLabel()
                    {
                        Parent = footer,
                    };
                    invoiceValueLabel.ExpressionBindings.Add(new ExpressionBinding("Text", ReportHelper.ParseZenmerexFieldExpression<T, TItem>(curColumn.ColumnExpression, false)));
                    // All text columns of a line share the same top, so they print side by side.
                    invoiceValueLabel.TopF = height;
                    invoiceValueLabel.LeftF = charWidth * (curColumn.Settings.BeginIndex ?? 0);
                    invoiceValueLabel.CanShrink = true;
                    invoiceValueLabel.AutoWidth = false;
                    invoiceValueLabel.Multiline = curColumn.Settings.AllowNewLine;
                    invoiceValueLabel.WidthF = charWidth * (curColumn.Settings.Length ?? 0);
                    invoiceValueLabel.HeightF = charHeight;
                    invoiceValueLabel.TextAlignment = ReportHelper.GetAlignment(curColumn.Settings.Alignment);
                    invoiceValueLabel.Font = new DXFont(footer.Font, fontSettings);
                    invoiceValueLabel.Padding = new PaddingInfo(0, 0, 0, 0, 96);
                    footer.Controls.Add(invoiceValueLabel);
                }
                else
                {
                    ImageSource img = new ImageSource(false, curColumn.Image!.Data);
                    var dimensions = PosReportProvider.GetImageSize(img);
                    // The picture is as wide as its columns and follows the image's
                    // height-to-width ratio, so 20 characters of width 15 with an image twice as
                    // wide as tall gives 300 by 150.
                    XRPictureBox barcode = new XRPictureBox()
                    {
                        LeftF = charWidth * (curColumn.Settings.BeginIndex ?? 0),
                        Parent = footer,
                        WidthF = charWidth * (curColumn.Settings.Length ?? 0),
                        Sizing = ImageSizeMode.StretchImage,
                        TopF = height,
                        HeightF = charWidth * (curColumn.Settings.Length ?? 0) * (dimensions.Height / dimensions.Width),
                        CanGrow = false, 
                        CanShrink = true,
                        ImageSource = img,
                        ImageAlignment = ImageAlignment.TopCenter,
                        Padding = new PaddingInfo(0, 0, 0, 0, 96),
                        Font = new DXFont(footer.Font, fontSettings)
                    };
                    // An image pushes height down by its own height before the row's charHeight is
                    // added, so text columns later in the same line start below it.
                    height += barcode.HeightF;
                    footer.Controls.Add(barcode);
                }
            }
            // A line with no columns still gets an empty row, so the vertical spacing is kept.
            if (!line.Cols.Any())
            {
                ReportHelper.AddEmptyRow(footer, CharHeight, height);
            }
            height += charHeight;
        }
        return true;
    }

    /// <summary>
    /// Fills a footer band with the optional footer description, then each FooterLines entry in Row
    /// order through AddRowToFooter, which advances height. The band height is set from these rows.
    /// When there are reverse taxes, the clause is added after that, in its own panel placed 50
    /// units below the last row.
    /// </summary>
    public virtual void BuildFooter(ReportFooterBand band, PosReportModel model, TData data, bool isHtml = false)
    {
        var height = 0f;
        // The content width less 100 tenths, as in AddReportHeader.
        int footerWidth = PageWidth - (int)(Margins.Left + Margins.Right + 100F);
        if (!string.IsNullOrEmpty(data.FooterDescription))
        {
            height += ReportHelper.AddFooterDescription<TData, TItem>(band, footerWidth, CharHeight, height, 1600, isHtml, data);
        }
        // Sorting by Row makes the list order of the model irrelevant, and lines that share a Row
        // keep their list order because OrderBy is stable.
        foreach (var o in model.FooterLines.OrderBy(o => o.Row))
        {
            AddRowToFooter(band, o, CharWidth, CharHeight, ref height);
        }
        band.HeightF = height;
        if (data.ReverseTaxes.Any())
        {
            //report panel to make up for error of refference (other reports reference only header band)
            ReportHelper.AddLabel<ReportDeliveryNoteData, ReportDeliveryNoteItem>(ReportHelper.AddPanel(band, PageWidth - 200, height + 50), Localizer.GetReportDeliveryNoteClause76aFooter(), PageWidth - 200, l =>
            {
                l.TopF = height;
            }, Font);
            height += CharHeight;
        }
    }
    /// <summary>
    /// Builds a single return-fee row at Level 8 with a separator below it, bound to the given
    /// dataMember instead of the report's own. The amount goes into the expression as a quoted
    /// literal, so it shows the TotalReturnFees value of the data passed in rather than a bound
    /// field. The row spans CharCount, not SummaryCharCount.
    /// </summary>
    public virtual void BuildReturnFee(T data, string dataMember)
    {
        var detailReport = AddDetailReport("", d =>
        {
            d.DataSource = DataSource;
            d.DataMember = dataMember;
        },
            null,
            name: "returnFeeReportHeader", detailName: "returnFeeDetailHeader");
        detailReport.detailReport.Level = 8;
        DetailBand returnFeeDetailRepeatHeaderDetailBand = detailReport.detailBand;
        float currentHeight = 0;
        ReportHelper.AddLabel<T, TItem>(returnFeeDetailRepeatHeaderDetailBand, Localizer.GetReportCommonReturnFee(), PageWidth, l =>
        {
            l.TopF = currentHeight;
        }, true, true);

        ReportHelper.AddLabel<T, TItem>(returnFeeDetailRepeatHeaderDetailBand, "'" + data.TotalReturnFees + "'", PageWidth, l =>
        {
            l.TopF = currentHeight;
            l.LeftF = CharWidth * (CharCount - 14);
            l.WidthF = CharWidth * 14;
            l.TextAlignment = TextAlignment.MiddleRight;
            l.HeightF = CharHeight;
        }, Font, true, true);

        currentHeight += CharHeight;

        // The band is one row tall, and the separator is then drawn at that height.
        returnFeeDetailRepeatHeaderDetailBand.HeightF = currentHeight;
        ReportHelper.AddLine(returnFeeDetailRepeatHeaderDetailBand, DashedLine, CharCount, CharWidth, CharHeight, LayoutWidth, currentHeight);
    }

    /// <summary>
    /// Adds the roll-paper fiscal block in a panel at topF. It holds an optional commission clause
    /// (three rows), a reference row only for non-voided invoices with RefFURS, then the cashier,
    /// copy number, ZOI and EOR rows. A 2 cm QR code follows for Slovenia or Bosnia and
    /// Herzegovina. It returns topF plus the height of the text rows; the QR code's height is not
    /// included.
    /// </summary>
    public float AddFursPanel(Band band, ReportInvoiceData data, CommonLocalizer localizer, float charHeight, int pageWidth, float topF = 0f)
    {
        var numericPanel = ReportHelper.AddPanel(band, pageWidth, topF);
        var height = 0f;
        if (data.HasCommissionItem)
        {
            ReportHelper.AddLabel<TData, TItem>(numericPanel, localizer.GetReportInvoiceCommissionClause(), pageWidth, l =>
            {
                l.TopF = height;
            }, Font);
            height += charHeight * 3;
        }
        if (!string.IsNullOrEmpty(data.RefFURS) && data.VoidStatus == InvoiceVoidStatus.NotVoided)
        {
            ReportHelper.AddLabel<TData, TItem>(numericPanel, localizer.GetReportInvoiceInvoiceVoid("#026#"), pageWidth, l =>
            {
                l.TopF = height;
            }, Font, true);
            height += charHeight;
        }

        ReportHelper.AddLabel<TData, TItem>(numericPanel, localizer.GetReportInvoiceCashier("#321#"), pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;
        // The Iif expressions yield null when the field is empty or not above zero, but the row's
        // height is still added, so a blank row remains.
        ReportHelper.AddLabel<TData, TItem>(numericPanel, $"Iif(#019# > 0, '{localizer.GetReportInvoiceCopy()} ' + #019#, null)", pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;
        ReportHelper.AddLabel<TData, TItem>(numericPanel, $"Iif(!IsNullOrEmpty(#018#),'{localizer.GetReportInvoiceZOI()} ' + #018#, null)", pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;

        ReportHelper.AddLabel<TData, TItem>(numericPanel, $"Iif(!IsNullOrEmpty(#007#),'{localizer.GetReportInvoiceEOR()} ' + #007#, null)", pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;

        // Centres the 2 cm code: a pageWidth of 760 gives (760 - 200) / 2 = 280 units, which is
        // passed back as 2.8 cm.
        var qrCodeLeftPos = (pageWidth - CmToReportUnit(2)) / 2;
        if (PosCountry == Country.Slovenia)
        {
            // The two countries differ only in which field token feeds the code.
            numericPanel.Controls.Add(CreateQrCode(ReportUnitToCm(qrCodeLeftPos), ReportUnitToCm(height), 2, 2, "#022#", textAsExpression: true));
        }
        else if (PosCountry == Country.BosniaHerzegovina)
        {
            numericPanel.Controls.Add(CreateQrCode(ReportUnitToCm(qrCodeLeftPos), ReportUnitToCm(height), 2, 2, "#029#", textAsExpression: true));
        }
        topF += height;
        return topF;
    }

    /// <summary>
    /// The A4 version of AddFursPanel. The commission clause is 175 units narrower, and the QR code
    /// is 2.5 cm and is added for every country from the same token.
    /// </summary>
    public float AddFursPanelA4(Band band, ReportInvoiceData data, CommonLocalizer localizer, float charHeight, int pageWidth, float topF = 0f)
    {
        var numericPanel = ReportHelper.AddPanel(band, pageWidth, topF);
        var height = 0f;
        if (data.HasCommissionItem)
        {
            ReportHelper.AddLabel<TData, TItem>(numericPanel, localizer.GetReportInvoiceCommissionClause(), pageWidth - 175, l =>
            {
                l.TopF = height;
            }, Font);
            height += charHeight * 3;
        }
        if (!string.IsNullOrEmpty(data.RefFURS) && data.VoidStatus == InvoiceVoidStatus.NotVoided)
        {
            ReportHelper.AddLabel<TData, TItem>(numericPanel, localizer.GetReportInvoiceInvoiceVoid("#026#"), pageWidth, l =>
            {
                l.TopF = height;
            }, Font, true);
            height += charHeight;
        }

        ReportHelper.AddLabel<TData, TItem>(numericPanel, localizer.GetReportInvoiceCashier("#321#"), pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;
        ReportHelper.AddLabel<TData, TItem>(numericPanel, $"Iif(#019# > 0, '{localizer.GetReportInvoiceCopy()} ' + #019#, null)", pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;
        ReportHelper.AddLabel<TData, TItem>(numericPanel, $"Iif(!IsNullOrEmpty(#018#),'{localizer.GetReportInvoiceZOI()} ' + #018#, null)", pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;

        ReportHelper.AddLabel<TData, TItem>(numericPanel, $"Iif(!IsNullOrEmpty(#007#),'{localizer.GetReportInvoiceEOR()} ' + #007#, null)", pageWidth, l =>
        {
            l.TopF = height;
        }, Font, true);
        height += charHeight;

        var qrCodeLeftPos = (pageWidth - CmToReportUnit(2)) / 2;
        // The left offset is still centred for a 2 cm code, then moved 100 units right, and the
        // top is moved 50 units up, with 20 units of bottom padding at 96 DPI.
        numericPanel.Controls.Add(CreateQrCode(ReportUnitToCm(qrCodeLeftPos + 100), ReportUnitToCm(height - 50), 2.5M, 2.5M, "#022#", textAsExpression: true,
                         setup: l =>
                         {
                             l.Padding = new PaddingInfo(0, 0, 0, 20, 96);
                         }));
        topF += height;
        return topF;
    }

    /// <summary>
    /// Converts centimetres to report units, so 2.5 cm gives 250 tenths of a millimetre.
    /// </summary>
    public float CmToReportUnit(decimal value)
    {
        return GetNodeValueAsTenthsOfAMilimeter(value);
    }

    private float GetNodeValueAsTenthsOfAMilimeter(decimal value)
    {
        return Convert.ToSingle(value * ConversionFactor);
    }

    /// <summary>
    /// The inverse of CmToReportUnit, in decimal: 280 gives 2.8.
    /// </summary>
    public decimal ReportUnitToCm(float value)
    {
        return Convert.ToDecimal(value) / ConversionFactor;
    }

    /// <summary>
    /// Builds a QR code positioned and sized in centimetres, converted back to tenths of a
    /// millimetre with Dpi 254. Its text is either a parsed field expression bound to Text or a
    /// fixed string. The setup callback runs last, so it can override anything set here.
    /// </summary>
    public XRBarCode CreateQrCode(decimal leftPosInCm, decimal topPosInCm, decimal widthInCm, decimal heightInCm, string text, bool textAsExpression = false, bool showText = false, Action<XRBarCode>? setup = null)
    {
        var qrCode = new XRBarCode
        {
            Dpi = 254F,
            LocationFloat = new PointFloat(CmToReportUnit(leftPosInCm), CmToReportUnit(topPosInCm)),
            Name = "barCodeFURS",
            SizeF = new System.Drawing.SizeF(CmToReportUnit(widthInCm), CmToReportUnit(heightInCm))
        };
        // Tells DevExpress to use this control's own padding rather than padding from a style, so
        // the zero padding set next takes effect.
        qrCode.StylePriority.UsePadding = false;
        qrCode.Padding = new PaddingInfo(0, 0, 0, 0, 254F);
        if (textAsExpression)
        {
            qrCode.ExpressionBindings.Add(new ExpressionBinding("Text", ReportHelper.ParseZenmerexFieldExpression<T, TItem>(text, false)));
        }
        else
        {
            qrCode.Text = text;
        }
        // Uses low error correction. Slovenia encodes in alphanumeric mode, which covers only
        // digits, upper-case letters and a few symbols, while other countries use byte mode.
        qrCode.Symbology = new QRCodeGenerator()
        {
            ErrorCorrectionLevel = QRCodeErrorCorrectionLevel.L,
            CompactionMode = PosCountry == Country.Slovenia ? QRCodeCompactionMode.AlphaNumeric : QRCodeCompactionMode.Byte,
            Version = QRCodeVersion.Version1
        };
        // AutoModule lets the module size follow the control's size.
        qrCode.AutoModule = true;
        qrCode.ShowText = showText;
        qrCode.TextAlignment = TextAlignment.BottomCenter;
        if (setup != null)
        {
            setup(qrCode);
        }
        return qrCode;
    }
}
