/*
 * Builds a DevExpress report that prints card-terminal payment slips on roll paper, placing each
 * printed row as its own label at a vertical offset that grows by CharHeight per row. The first
 * constructor picks a layout by terminal type: Bankart and Monri JSON responses go to one of two
 * panel builders, while Lannezo and SIX text is printed line by line. The second constructor
 * prints a JSON array of raw slip strings. Both panel builders take a starting offset, stack one
 * fixed-height panel per response into the given band, and return the offset below the last panel.
 * Column and row positions come from the inherited CharWidth, CharHeight, CharCount and PageWidth.
 */
using System.Text.Json;
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.UI;
using miteRen.Common.Extensions;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;

namespace miteRen.Device.Common.Reporting.Reports;

/// <summary>
/// ReportInvoiceData fills the first and third generic slots of BaseReport. The slip content itself
/// is read from its PosTerminalSlip string, not from invoice items.
/// </summary>
public class PosSlipReport : BaseReport<ReportInvoiceData,ReportInvoiceItem, ReportInvoiceData>
{
    /// <summary>
    /// Holds the invoice given to the first constructor, or a new empty ReportInvoiceData in the
    /// second constructor, which reads only its string argument.
    /// </summary>
    protected override ReportInvoiceData Data { get; set; }

    /// <summary>
    /// When issuer is true, Bankart and Monri responses get the longer layout from
    /// AddPOSTransactionPanelIssuer, with a company header and either EMV fields or a signature
    /// line; otherwise they get the compact AddPOSTransactionPanel. A terminal value outside the
    /// four handled here adds no rows to the detail band.
    /// </summary>
    public PosSlipReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, PosReportModel model, ReportInvoiceData data, Country country,POSTerminal posTerminal,bool issuer = false) : base(posReportProvider, localizerFactory, model,country,country.GetLanguage(),model.DashedLine,model.BoldText,model.DisplayFreeItemsSeparately)
    {
       
        DashedLine = model.DashedLine;
        BoldText = model.BoldText;
        Data = data;
        Name = model.ReportName;
        // The page is a custom roll in portrait, and every LeftF, TopF, WidthF and HeightF set
        // below is measured in tenths of a millimetre because of ReportUnit.
        PaperKind = DevExpress.Drawing.Printing.DXPaperKind.Custom;
        RollPaper = true;
        ReportUnit = ReportUnit.TenthsOfAMillimeter;
        Landscape = false;
        DataMember = "InvoiceDto";
        // The last argument is the DPI that the zero padding is given in, so the content starts at
        // the paper edge.
        Padding = new PaddingInfo(0, 0, 0, 0, 96);
        ReportHelper.AddEmptyDetail(this);
        // Every slip row and panel in this constructor is added to the detail band of this nested
        // report, not to the empty detail band added just before it.
        var (detailReport, detail) = AddDetailReport("", null, null, "DetailReport", "Detail");
        if (posTerminal is POSTerminal.Bankart or POSTerminal.Monri)
        {
            // For Bankart and Monri slips the text must deserialize as a list of POSTerminalResponse, even when
            // AddPOSTransactionPanel later reads its elements as generic objects. Malformed JSON
            // throws here, before any panel is built, and an empty list prints nothing.
            var response = JsonSerializer.Deserialize<List<POSTerminalResponse>>(data.PosTerminalSlip);
            // Skips the JSON literal null and an empty array. The panel builders then parse the
            // same text again on their own.
            if (response is not null && response.Any())
            {
                // AddPOSTransactionPanel and AddPOSTransactionPanelIssuer both start at offset 0
                // here, and their returned offsets are not needed because nothing follows the
                // slip.
                if (issuer)
                {
                    AddPOSTransactionPanelIssuer(detail,data);

                }else
                    AddPOSTransactionPanel(detail,data);
            }
               
        }else if (posTerminal is POSTerminal.Lannezo or POSTerminal.SIXPayments)
        {
            // Lannezo and SIX slips arrive as plain text, their lines joined with Environment.NewLine, and are printed one label per
            // line, with no parsing.
            float height = 0;
            // Environment.NewLine is "\r\n" on Windows, so slip text that uses bare "\n" there
            // stays a single row. A null PosTerminalSlip throws here.
            foreach (var row in data.PosTerminalSlip.Split(Environment.NewLine))
            {
                ReportHelper.AddLabel<ReportBaseData<ReportBaseItem>, ReportBaseItem>(detail, row, PageWidth,
                    (s) =>
                    {
                        // The callback captures the variable height, not its value, so each row
                        // lands at the height current when the callback runs. For example, the
                        // third row sits at 2 * CharHeight.
                        s.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
            }
           
        }
    }

    /// <summary>
    /// Prints pre-formatted slips. The data argument must be a JSON array of strings, each of which
    /// is one complete slip.
    /// </summary>
    public PosSlipReport(IPosReportProvider posReportProvider, IZenmerexStringLocalizerFactory localizerFactory, PosReportModel model, string data,Country country,POSTerminal posTerminal) : base(posReportProvider, localizerFactory, model,country,country.GetLanguage()) {
        DashedLine = model.DashedLine;
        Data = new ReportInvoiceData();
        ReportHelper.AddEmptyDetail(this);
        var (detailReport, detail) = AddDetailReport("", null, null, "DetailReport", "Detail");
        float height = 0;
        // The JSON literal null gives an empty list and a blank report. Malformed JSON or
        // non-string elements throw.
        var slips = JsonSerializer.Deserialize<List<string>>(data) ?? [];

        foreach (var slip in slips)
        {
            // Splitting on '\n' alone leaves any '\r' at the end of each row. height is not reset
            // between slips, so each slip follows the previous one with no gap.
            foreach (var row in slip.Split('\n'))
            {
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(detail, row, PageWidth,
                    (l) =>
                    {
                        l.LeftF = 0;
                        l.Font = detail.Font;
                        l.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
            }
        }
    }
    
    /// <summary>
    /// Lays out one panel per POSTerminalResponse, each with a company header, terminal IDs, masked
    /// card, EMV fields or a signature line, batch and receipt numbers, date, time, result and
    /// amount. Each panel starts at topF, and the method returns topF advanced by every panel's
    /// height so a caller can place content below.
    /// </summary>
    public float AddPOSTransactionPanelIssuer(Band band, ReportInvoiceData invoiceDto, float topF = 0)
    {
        // Parses PosTerminalSlip independently of the constructor. If the JSON is null, no panel
        // is added and topF comes back unchanged.
        var posTerminalResponses = JsonSerializer.Deserialize<List<POSTerminalResponse>>(invoiceDto.PosTerminalSlip);
        if (posTerminalResponses is not null)
        {
            foreach (var posTerminalResponse in posTerminalResponses)
            {
                // Every label in this panel is positioned relative to the panel's top, which is
                // why height restarts at 0 for each response.
                XRPanel panel = ReportHelper.AddPanel(band, PageWidth, topF);
                float height = 0;
                POSTerminalResponse response = posTerminalResponse;
                // Whether BranchOfficeCity is empty decides the whole header. With a city set, the
                // branch office name, address and postal line are printed; without one, the
                // company name, street and city are printed instead.
                if (!string.IsNullOrEmpty(invoiceDto.Company.BranchOfficeCity))
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, invoiceDto.Company.BranchOfficeName ?? "", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            // The header labels stop 15 characters short of CharCount, which keeps
                            // the right-hand area clear for the contactless image. For example,
                            // with CharCount 42 the label is 27 characters wide and the image
                            // starts at character 32.
                            l.WidthF = (CharCount - 15) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                }
                else
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, invoiceDto.Company.Name ?? "", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.WidthF = (CharCount - 15) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                }
                height += CharHeight;
                // A CardDataSource of "C" adds the contactless image beside the header. Any other
                // value, including null, prints no image.
                if (response.CardDataSource == "C")
                {
                    ImageSource imageSource =
                        ReportHelper.GetContactless();
                    var imageSize =  PosReportProvider.GetImageSize(imageSource);
                    // The image starts one row down, beside the address lines, and height is not
                    // advanced, so the following labels run alongside it on the left rather than
                    // below it.
                    XRPictureBox imageBox = new XRPictureBox
                    {
                        Parent = band,
                        LeftF = (CharCount - 10) * CharWidth,
                        WidthF = 10 * CharWidth,
                        Sizing = ImageSizeMode.ZoomImage,
                        TopF = height,
                        HeightF = CharWidth * 10 * (imageSize.Height/ imageSize.Width),
                        CanGrow = false,
                        CanShrink = true,
                        ImageSource = imageSource,
                        ImageAlignment = ImageAlignment.MiddleCenter,
                        Padding = new PaddingInfo(0,0,0,0,96),
                        Font = new DXFont(panel.Font,DXFontStyle.Regular)
                    };
                    panel.Controls.Add(imageBox);
                }
                if (!string.IsNullOrEmpty(invoiceDto.Company.BranchOfficeCity))
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, invoiceDto.Company.BranchOfficeAddress  ?? "", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.WidthF = (CharCount - 15) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"{invoiceDto.Company.BranchOfficePostalCode} {invoiceDto.Company.BranchOfficeCity}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.WidthF = (CharCount - 15) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                }
                else
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"{invoiceDto.Company.Address} {invoiceDto.Company.StreetNumber}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.WidthF = (CharCount - 15) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"{invoiceDto.Company.PostalCode} {invoiceDto.Company.City}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.WidthF = (CharCount - 15) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                }
                // This row and the rows that follow it use two columns. The left label sits at 0
                // and the right one at 20 * CharWidth on the same TopF, and height advances once
                // per pair.
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"TID:{response.TIDNumber}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 0;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"MID:{response.MIDNumber}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 20 * CharWidth;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
               
                // An empty or null CardNumber leaves out the card row entirely, and no space is
                // reserved for it.
                if (!string.IsNullOrEmpty(response.CardNumber))
                {
                   // Masks all but the last four digits by replacing the leading substring with
                   // the same number of x characters. For example "1234567812345678" becomes
                   // "xxxxxxxxxxxx5678". A card number shorter than four characters throws.
                   var number = new string('x', response.CardNumber.Length - 4) + response.CardNumber.Substring(response.CardNumber.Length - 4);
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{response.CompanyName}: {number}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                }

                // A flag of "0" prints the signature line further down instead of this EMV block.
                // Any other value, including null, prints the EMV block, so exactly one of the two
                // appears on each slip.
                if (response.SignatureLinePrintFlag != "0")
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"AID:{response.EMVAID}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"TVR:{response.EMVTVR}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 20 * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"APN:{response.CompanyName} ", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"CVMR:{response.EMVCVMR} ", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 20 * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"TC:{response.EMVTC} ", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                }
                 
                // Left-pads the batch number with zeros to at least six characters, so "123"
                // prints as "000123". A null BatchNumber throws.
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{Localizer.GetReportInvoiceBatchNumber()} {response.BatchNumber.PadLeft(6,'0')} ", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 0;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{Localizer.GetReportInvoiceRecepitId()} {response.TransactionNumber}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 20 * CharWidth;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
                // Splits the first six characters of TransactionDate into three two-character
                // groups joined by dots, so "123456" prints as "12.34.56". A value shorter than
                // six characters throws.
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{Localizer.GetReportInvoiceDate()}: {response.TransactionDate.Substring(0,2)}.{response.TransactionDate.Substring(2, 2)}.{response.TransactionDate.Substring(4, 2)}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 0;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                // Formats the first four characters of TransactionTime as two groups separated by
                // a colon, so "1234" prints as "12:34".
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"{Localizer.GetReportInvoiceHour()}: {response.TransactionTime.Substring(0,2)}:{response.TransactionTime.Substring(2, 2)}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 20 * CharWidth;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{Localizer.GetReportInvoiceCode()}: {response.FullResponseCode}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 0;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"AVT.: {response.AuthorizationCode}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 20 * CharWidth;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
                // Only the TransactionFlag values "01" and "02" print the approved text. Every
                // other value, null included, prints rejected, followed by the authorization code
                // in the right column.
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{(new[]{"01","02"}.Contains(response.TransactionFlag) ?Localizer.GetReportInvoiceApproved():Localizer.GetReportInvoiceRejected())}: {response.AuthorizationCode}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 20 * CharWidth;
                        l.Font = band.Font;
                        l.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
                // "n2" formats with group separators and two decimals in the current culture, and
                // the " EUR" suffix is appended as fixed text. For example, 1234.5 prints as
                // "1,234.50 EUR" under en-US.
                var amount = POSTerminalHelper.GetTransactionAmount(response.TransactionAmount1).ToString("n2") +" EUR";
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{Localizer.GetReportInvoiceAmount()}:", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 0;
                        l.Font = new DXFont(band.Font, DXFontStyle.Bold);
                        l.TopF = height;
                    }, isExpression: false);
                ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{amount}", PageWidth,
                    (l) =>
                    {
                        l.LeftF = 20 * CharWidth;
                        l.Font = new DXFont(band.Font, DXFontStyle.Bold);
                        l.TopF = height;
                    }, isExpression: false);
                height += CharHeight;
                // Leaves one blank row between the amount and the signature area, and height is
                // advanced past it.
                ReportHelper.AddEmptyRow(panel, CharHeight,height);
                height  += CharHeight;
                if (response.SignatureLinePrintFlag == "0")
                {
                    // PadRight pads the text, which already ends in one underscore, with
                    // underscores to 30 characters in total. A localized label longer than that is
                    // printed without extra padding.
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"{Localizer.GetReportInvoiceSignature()}:_".PadRight(30, '_'),
                        PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                }
                // Adds three blank rows at the bottom of the panel before its height is fixed.
                height += CharHeight * 3;
                panel.HeightF = height;
                // The panel keeps its computed height, so the next panel, which starts at topF
                // plus this height, lines up exactly below it.
                panel.CanShrink = false;
                topF += panel.HeightF;
            }
        }

        return topF;
    }
    
    /// <summary>
    /// Compact layout. Each element of the JSON array is either a terminal response object, printed
    /// as a structured panel only when LocalPrint is set, or plain text, printed line by line.
    /// Panels stack from topF, and the returned offset lies below the last panel and its trailing
    /// gap.
    /// </summary>
    public float AddPOSTransactionPanel(Band band, ReportInvoiceData data, float topF = 0)
    {
        // Deserializing to object yields JsonElement values. Their ToString returns the raw JSON
        // text for objects and arrays, and the bare value for JSON strings, which is what the
        // shape test below relies on.
        var slips = JsonSerializer.Deserialize<List<object>>(data.PosTerminalSlip) ?? [];
        foreach (var slip in slips)
        {
            // Because && binds tighter than ||, an element counts as structured when its text is
            // wrapped in braces or in brackets. This also applies to a JSON string whose content
            // happens to look that way.
            if ((slip.ToString() ?? string.Empty).StartsWith("{") && (slip.ToString() ?? string.Empty).EndsWith("}") ||
                (slip.ToString() ?? string.Empty).StartsWith("[") && (slip.ToString() ?? string.Empty).EndsWith("]"))
            {
                var response = JsonSerializer.Deserialize<POSTerminalResponse>(slip.ToString() ?? string.Empty);
                // A response with LocalPrint false adds nothing and leaves topF unchanged, so no
                // gap is left for it.
                if (response is not null && response.LocalPrint)
                {
                    // Leaves two blank rows above each structured panel.
                    topF += 2 * CharHeight;
                    XRPanel panel = ReportHelper.AddPanel(band, PageWidth, topF);
                    float height = 0;
                    POSTerminalResponse posTerminalResponse = response;
                    if (posTerminalResponse.CardDataSource == "C")
                    {
                        ImageSource imageSource =
                            ReportHelper.GetContactless();
                        var imageSize =  PosReportProvider.GetImageSize(imageSource);
                        XRPictureBox imageBox = new XRPictureBox
                        {
                            Parent = band,
                            LeftF = 0,
                            WidthF = 10 * CharWidth,
                            Sizing = ImageSizeMode.ZoomImage,
                            TopF = height,
                            HeightF = CharWidth * 10 * (imageSize.Height/ imageSize.Width),
                            CanGrow = false,
                            CanShrink = true,
                            ImageSource = imageSource,
                            ImageAlignment = ImageAlignment.MiddleCenter,
                            Padding = new PaddingInfo(0,0,0,0,96),
                            Font = new DXFont(panel.Font,DXFontStyle.Regular)
                    };
                        // Unlike the issuer layout, the image here sits at the top left, and six
                        // rows are reserved below it before the text begins.
                        height += CharHeight * 6;
                        panel.Controls.Add(imageBox);
                    }
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"{Localizer.GetReportInvoiceRecepitId()} {posTerminalResponse.TransactionNumber}", PageWidth,
                        (l) =>
                        {
                            // Places the receipt number 20 characters from the right edge of the
                            // line.
                            l.LeftF = (CharCount - 20) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                    if (!string.IsNullOrEmpty(posTerminalResponse.CardNumber))
                    {
                        var number = new string('x', posTerminalResponse.CardNumber.Length - 4) + posTerminalResponse.CardNumber.Substring(posTerminalResponse.CardNumber.Length - 4);
                        // height is not advanced after the card row, so the amount label that
                        // follows prints on the same row at the right.
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{posTerminalResponse.CompanyName}: {number}", PageWidth,
                            (l) =>
                            {
                                l.LeftF = 0;
                                l.Font = band.Font;
                                l.TopF = height;
                            }, isExpression: false);
                    }
                    var amount = POSTerminalHelper.GetTransactionAmount(posTerminalResponse.TransactionAmount1).ToString("n2") +" EUR";
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{amount}", PageWidth,
                        (l) =>
                        {
                            // Right-aligns the amount by starting it amount.Length characters
                            // before CharCount. For example, with CharCount 42 the text "12.50
                            // EUR" (9 characters) starts at character 33.
                            l.LeftF = (CharCount - amount.Length) * CharWidth;
                            l.Font = new DXFont(band.Font, DXFontStyle.Bold);
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                    // The date row is printed only when TransactionDate is non-empty.
                    // TransactionTime is then also cut into two-character pieces and needs at
                    // least four characters.
                    if (!string.IsNullOrEmpty(posTerminalResponse.TransactionDate))
                    {
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"TID:{posTerminalResponse.TIDNumber} MID:{posTerminalResponse.MIDNumber}    {posTerminalResponse.TransactionDate.Substring(0,2)}.{posTerminalResponse.TransactionDate.Substring(2, 2)}.{posTerminalResponse.TransactionDate.Substring(4, 2)} {posTerminalResponse.TransactionTime.Substring(0,2)}: {posTerminalResponse.TransactionTime.Substring(2, 2)}", PageWidth, 
                            (l) =>
                            {
                                l.LeftF = 0;
                                l.Font = band.Font;
                                l.TopF = height;
                            }, isExpression: false);
                        height += CharHeight;
                    }

                    // Without an EMV application ID, only the APN appears on this row. With one,
                    // AID and APN share the row.
                    if (string.IsNullOrEmpty(posTerminalResponse.EMVAID))
                    {
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"APN:{posTerminalResponse.CompanyName} ", PageWidth,
                            (l) =>
                            {
                                l.LeftF = 0;
                                l.Font = band.Font;
                                l.TopF = height;
                            }, isExpression: false);
                    }
                    else
                    {
                        ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, $"AID:{posTerminalResponse.EMVAID}      APN:{posTerminalResponse.CompanyName} ", PageWidth,
                            (l) =>
                            {
                                l.LeftF = 0;
                                l.Font = band.Font;
                                l.TopF = height;
                            }, isExpression: false);    
                    }
                    height += CharHeight;
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{Localizer.GetReportInvoiceCode()}: {posTerminalResponse.FullResponseCode}    AVT:{posTerminalResponse.AuthorizationCode}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    // The approved or rejected text shares the row with the response and
                    // authorization codes, starting 10 characters from the right edge.
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel,$"{(new[]{"01","02"}.Contains(posTerminalResponse.TransactionFlag) ?Localizer.GetReportInvoiceApproved():Localizer.GetReportInvoiceRejected())}", PageWidth,
                        (l) =>
                        {
                            l.LeftF = (CharCount - 10) * CharWidth;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    // Advances past the code row and one more blank row.
                    height += CharHeight*2;
                    ReportHelper.AddEmptyRow(panel, CharHeight,height);
                    panel.HeightF = height;
                    panel.CanShrink = false;
                    // After each structured panel comes a five-row gap, so two consecutive
                    // structured panels are separated by seven rows in total, counting the two-row
                    // gap above the next one.
                    topF += panel.HeightF + 5 * CharHeight;
                }
            }
            else
            {
                // A non-JSON element is printed verbatim, one label per '\n'-separated line, in
                // its own panel.
                string[] lines = (slip.ToString() ?? string.Empty).Split('\n');
                XRPanel panel = ReportHelper.AddPanel(band, PageWidth, topF);
                float height = 0;
                foreach (var line in lines)
                {
                    ReportHelper.AddLabel<ReportInvoiceData, ReportInvoiceItem>(panel, line, PageWidth,
                        (l) =>
                        {
                            l.LeftF = 0;
                            l.Font = band.Font;
                            l.TopF = height;
                        }, isExpression: false);
                    height += CharHeight;
                }
                ReportHelper.AddEmptyRow(panel, CharHeight, height);
                panel.HeightF = height;
                panel.CanShrink = false;
                // Plain text panels get the same five-row gap after them but no two-row gap above.
                topF += panel.HeightF + 5 * CharHeight;
            }
        }
        // This is the offset just below the last gap, or the unchanged topF when no element
        // printed.
        return topF;
    }
}
