using DevExpress.XtraReports.UI;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities.Invoice;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Utilities;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace miteRen.Presentation.Client.Services;

public partial class PosPrintService : IPosPrintService
{
    public async Task PrintESCTestReport(PosReportModel model)
    {
        var data = new ReportInvoiceData().GetDefaultData().First();

        // Without a configured emitter and printer, the test page is silently skipped.
        if (Emitter != null && Printer != null)
        {
            // Registering the code pages provider is needed before any code-page encoding other
            // than the built-in Unicode ones can be used. Registering again on each call has no
            // further effect.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Commands are collected in one buffer and sent in a single write, so the page prints
            // only when the full sequence has been built.
            List<byte> commands = [.. Emitter.LeftAlign()];


            int codePage = 18;
            // The code page is selected before any text, so the diacritic line below is encoded
            // with it.
            commands.AddRange(Emitter.CodePage(codePage));

            commands.AddRange(Emitter.PrintLine(""));
            commands.AddRange(Emitter.PrintLine("Test levo", useDiacritics: Settings.DiacriticSupport));

            // Alignment persists on the printer until it is changed, so each test line sets the
            // alignment it needs.
            commands.AddRange(Emitter.CenterAlign());
            commands.AddRange(Emitter.PrintLine("Test sredina", useDiacritics: Settings.DiacriticSupport));

            commands.AddRange(Emitter.RightAlign());
            commands.AddRange(Emitter.PrintLine("Test desno", useDiacritics: Settings.DiacriticSupport));

            commands.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));
            commands.AddRange(Emitter.PrintLine("Test bold", useDiacritics: Settings.DiacriticSupport));
            // Bold and underline are switched off right after their sample lines so the styles do
            // not carry over to the following lines.
            commands.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

            commands.AddRange(Emitter.SetStyles(PrintStyle.Underline, true));
            commands.AddRange(Emitter.PrintLine("Test underline", useDiacritics: Settings.DiacriticSupport));
            commands.AddRange(Emitter.SetStyles(PrintStyle.Underline, false));

            commands.AddRange(Emitter.PrintLine("Test čČćĆžŽšŠđĐ", useDiacritics: Settings.DiacriticSupport));

            commands.AddRange(Emitter.PrintLine("ZOI " + data.ZOI, useDiacritics: Settings.DiacriticSupport));
            commands.AddRange(Emitter.PrintLine("EOR " + data.EOR, useDiacritics: Settings.DiacriticSupport));

            commands.AddRange(Emitter.CenterAlign());

            // The QR code and the logo both use the same data, built from the sample ZOI, VAT
            // number and issue time.
            commands.AddRange(Emitter.PrintQRCode(miteRen.Device.Common.Utilities.ReportHelper.GetQRCodeData(data.ZOI, data.Company.VATNumber!, data.IssueDateTime.GetValueOrDefault()), TwoDimensionCodeType.QRCODE_MODEL2, Size2DCode.NORMAL, CorrectionLevel2DCode.PERCENT_7));
            commands.AddRange(Emitter.GetLogo(miteRen.Device.Common.Utilities.ReportHelper.GetQRCodeData(data.ZOI, data.Company.VATNumber!, data.IssueDateTime.GetValueOrDefault()), Printer.PrinterType));

            commands.AddRange(Emitter.PrintLine(""));
            commands.AddRange(Emitter.PrintBarcode(BarcodeType.CODE128, $"{data.BusinessPremiseId}-{data.ElectronicDeviceId}-{data.InvoiceNumber}-{data.Year}",
               BarcodeCode.CODE_B));
            // The blank lines feed the paper past the cutter so that the full cut does not slice
            // through the barcode.
            commands.AddRange(Emitter.PrintLine(""));
            commands.AddRange(Emitter.PrintLine(""));
            commands.AddRange(Emitter.PrintLine(""));
            commands.AddRange(Emitter.PrintLine(""));
            commands.AddRange(Emitter.PrintLine(""));

            commands.AddRange(Emitter.FullCut());

            Printer.Write([.. commands]);
            await Printer.Print("");
        }
    }

    public void LogCopyPrinted(InvoiceDto data)
    {
        InvoicePrintCopy copy = new()
        {
            Id = new Guid().ToString("N"),
            CreatedDate = DateTime.Now,
            InvoiceId = data.Id,
        };

        if (string.IsNullOrEmpty(copy.Id))
        {
            return;
        }

    }

#if REPEAT_BUILT_FROM_PosPrintService_Invoice // repeat in an older report API: the build takes PrintInvoice from PosPrintService.Invoice.cs and PrintIssueNote from PosPrintService.IssueNoteAndSlip.cs, through PosPrintService.Callers.cs
    public async Task PrintInvoice(
    InvoiceDto data,
    Func<Task> onPrintFinished,
    Func<Task> onPrintingFailed,
    string printerId = "",
    string reportId = "",
    bool saveSettings = false,
    string printReason = "",
    bool waitForPrint = false)
    {
        try
        {
            // A printer is chosen only on first use. An empty printerId picks the first listed
            // printer. If the list is empty or the id is not found, First throws, and the catch
            // below reports the failure.
            if (Printer == null)
            {
                var printers = await GetPrinters();

                if (string.IsNullOrEmpty(printerId))
                {
                    printerId = printers.First().Id;
                }
                var sel = printers.First(w => w.Id == printerId);
                JsonSerializer.Deserialize<PosHardwarePrinterSettings>(sel.Settings);

                SetPrinter(sel);
            }

            if (Printer != null && Settings != null)
            {
                // ESC/POS printers get a report that is built from emitter commands. Other
                // printers get a layout report.
                XtraReport report = Settings.UseEscPos ? new InvoiceRegularEscReport() : new InvoiceRegularReport();

                if (Settings.UseEscPos)
                {
                    var customReport = (InvoiceRegularEscReport)report;

                    customReport.PosPrinterType = types.FirstOrDefault(w => w.Id == Settings.PrinterType);
                    customReport.Company = data.Company!;
                    customReport.Customer = data.Customer!;
                    customReport.OriginalDocument = data.OriginalDocument!;
                    customReport.IIC = data.IIC;
                    customReport.ZOI = data.ZOI;
                    customReport.Serial = data.SerialInvoice;
                    customReport.Mark = data.Mark;
                    customReport.DocumentMark = data.DocumentMark;
                    customReport.InvoiceItemType = data.Type;
                    customReport.DocumentRange = data.DocumentRange;
                    customReport.COId = data.CashOperationId;
                    customReport.SellId = data.CashierId;
                    customReport.CashierCode = data.CashierCode;
                    customReport.ShowCatalogueNumbers = Settings.ShowCatalogueNumber;
                    customReport.Currency = data.Currency;
                    customReport.OecdClassification = data.OecdClassification;
                    customReport.Emitter = Emitter as EscCommandEmitter;
                    customReport.SelfBilingNote = data.SelfBillingNote;
                    customReport.ResidueDate = data.ResidueDate;
                    customReport.OfflineTime = data.OfflineTime;
                    customReport.IIR = data.IIR;
                    customReport.PIN = data.PIN;
                    customReport.EOR = data.EOR;
                    customReport.SerialNo = data.SerialNo;
                    customReport.AdditionalPin = data.AdditionalPin;
                    customReport.RebateReason = data.RebateReason;
                    customReport.NonTaxableInvoiceReason = data.NonTaxableInvoiceReason;
                    customReport.NonTaxableInvoiceMark = data.NonTaxableInvoiceReasonMark;
                    customReport.NonTaxableReasonText = data.NonTaxableReasonText;
                    customReport.ExportRecorded = data.ExportRecorded;
                    customReport.SummaryExportRecorded = data.SummaryExportRecorded;
                    customReport.ExportRecordClosed = data.ExportRecordClosed;
                    customReport.SellerInvoiceNumber = data.SellerInvoiceNumber;
                    customReport.Kind = (int)data.Kind;
                    customReport.IOSSNumber = data.IOSSNumber;
                    customReport.EUSellerName = data.EUSellerName;
                    customReport.EUSellerAddress = data.EUSellerAddress;
                    customReport.EUSellerTaxSubject = data.EUSellerVATSubject;
                    customReport.Subsequent = data.Subsequent;
                    customReport.InvoiceNumber = data.Number;
                    customReport.UseApteka = Settings.UseApteka;
                    customReport.ShowQRDetails = Settings.ShowQRDetails;
                    customReport.WorkerIdHeader = data.IIC;
                    customReport.ZOIHeader = data.ZOI;
                    customReport.UpdateData();
                }
                else
                {
                    XtraReport rr = new();
                    var customReport = (InvoiceRegularReport)report;
                    // A non-empty reportId loads that stored layout on a worker thread. The layout
                    // is loaded into rr, which then becomes the report printed below.
                    if (!string.IsNullOrEmpty(reportId))
                    {
                        rr = await Task.Run(() => { return new LayoutReport(reportId); });
                        report = rr;

                        customReport = (InvoiceRegularReport)rr;

                        customReport.LoadData(data);

                    }
                    else
                    {
                        report = new InvoiceRegularReport();
                        customReport = (InvoiceRegularReport)report;
                        customReport.LoadData(data);
                    }

                }

                // A blank reason is recorded as "Print".
                if (string.IsNullOrEmpty(printReason))
                {
                    printReason = "Print";
                }

                // The callbacks are started but not awaited, so this method can return before they
                // finish.
                await report.PrintDirect(Printer, onPrintStatusChanged: (o, ea) =>
                {
                    if (ea.StatusCode != PrintStatus.OK)
                    {
                        _ = onPrintingFailed();

                    }
                    else
                    {
                        _ = onPrintFinished();
                        // A copy is logged only for invoice types other than Print and TablePrint.
                        if (data.Type != InvoiceType.Print && data.Type != InvoiceType.TablePrint)
                        {
                            LogCopyPrinted(data);
                        }
                    }
                },
                saveSettings, sendPdfToLog: Settings.EnableReportOnDisk, printReason, waitForPrint: waitForPrint);
            }
        }
        catch (Exception e)
        {
            // Any exception, including one raised while choosing the printer, reaches the caller
            // only through onPrintingFailed.
            _ = onPrintingFailed();

        }
    }

    public async Task PrintIssueNote(
      InvoiceDto data,
      Func<Task> onPrintFinished,
      Func<Task> onPrintingFailed,
      string printerId = "",
      string printReason = "",
      bool waitForPrint = false,
      bool addCopyWatermark = false)
    {


        try
        {
            if (Printer == null)
            {

                var printers = await GetPrinters();

                if (string.IsNullOrEmpty(printerId))
                {
                    printerId = printers.First().Id;
                }
                var sel = printers.First(w => w.Id == printerId);
                JsonSerializer.Deserialize<PosHardwarePrinterSettings>(sel.Settings);

                SetPrinter(sel);
            }

            if (Printer != null && Settings != null)
            {
                IssueNoteReport rr = new();
                rr.LoadData(data);

                if (string.IsNullOrEmpty(printReason))
                {
                    printReason = "Print";
                }

                await rr.PrintDirect(Printer, onPrintStatusChanged: (o, ea) =>
                {
                    if (ea.StatusCode != PrintStatus.OK)
                    {
                        _ = onPrintingFailed();

                    }
                    else
                    {
                        _ = onPrintFinished();

                        // Unlike invoices, an issue note logs a copy after every successful print,
                        // whatever its type.
                        LogCopyPrinted(data);

                    }
                },
                saveSettings: false,
                sendPdfToLog: Settings.EnableReportOnDisk,
                printReason,
                waitForPrint: waitForPrint,
                addCopyWatermark: addCopyWatermark);
            }
        }
        catch (Exception e)
        {
            _ = onPrintingFailed();

        }
    }
#endif

    /// <summary>
    /// This method has no try/catch, so a missing printer or an unknown printerId throws to the
    /// caller.
    /// </summary>
    public async Task OpenCashDrawer(
        string printerId = "")
    {
        if (Printer == null)
        {
            var printers = await GetPrinters();

            if (string.IsNullOrEmpty(printerId))
            {
                printerId = printers.First().Id;
            }
            var sel = printers.First(w => w.Id == printerId);
            JsonSerializer.Deserialize<PosHardwarePrinterSettings>(sel.Settings);

            SetPrinter(sel);
        }


        // The drawer opens only when the settings enable it and a drawer printer type is found.
        // Otherwise the call does nothing.
        if (Printer != null && Settings != null && Settings.CashDrawerSupport)
        {
            var drawerType = types.FirstOrDefault(w => w.Id == Settings.PrinterTypeIdDrawer);

            if (drawerType != null)
            {
                // The drawer uses its own printer type id, so its commands can differ from those
                // used for receipts.
                var drwEmitter = EmitterProvider.GetCommandEmitter(drawerType, Settings);
                Printer.Clear();
                Printer.Write(drwEmitter.CashDrawerOpenPin2(120, 240));
                await Printer.Print("predal");
            }
        }
    }

#if REPEAT_BUILT_FROM_PosPrintService_Invoice // repeat in an older report API: the build takes PrintInvoiceToPdf from PosPrintService.Invoice.cs (PrintInvoiceAsPdf) and PrintDeliveryNoteToPdf from PosPrintService.DeliveryNote.cs (PrintInvoiceAsPdfAsync), through PosPrintService.Callers.cs
    /// <summary>
    /// Returns the PDF bytes. It returns null when an error occurs or when no printer or settings
    /// are available.
    /// </summary>
    public async Task<byte[]> PrintInvoiceToPdf(
    InvoiceDto data,
    string printerId = "",
    string reportId = "",
    bool saveSettings = false,
    string printReason = "")
    {
        try
        {
            if (Printer == null)
            {
                var printers = await GetPrinters();

                if (string.IsNullOrEmpty(printerId))
                {
                    printerId = printers.First().Id;
                }
                var sel = printers.First(w => w.Id == printerId);
                JsonSerializer.Deserialize<PosHardwarePrinterSettings>(sel.Settings);

                SetPrinter(sel);
            }

            if (Printer != null && Settings != null)
            {
                XtraReport report = Settings.UseEscPos ? new InvoiceRegularEscReport() : new InvoiceRegularReport();

                if (Settings.UseEscPos)
                {
                    var customReport = (InvoiceRegularEscReport)report;

                    customReport.PosPrinterType = types.FirstOrDefault(w => w.Id == Settings.PrinterType);
                    customReport.Company = data.Company!;
                    customReport.Customer = data.Customer!;
                    customReport.OriginalDocument = data.OriginalDocument!;
                    customReport.IIC = data.IIC;
                    customReport.ZOI = data.ZOI;
                    customReport.Serial = data.SerialInvoice;
                    customReport.Mark = data.Mark;
                    customReport.DocumentMark = data.DocumentMark;
                    customReport.InvoiceItemType = data.Type;
                    customReport.DocumentRange = data.DocumentRange;
                    customReport.COId = data.CashOperationId;
                    customReport.SellId = data.CashierId;
                    customReport.CashierCode = data.CashierCode;
                    customReport.ShowCatalogueNumbers = Settings.ShowCatalogueNumber;
                    customReport.Currency = data.Currency;
                    customReport.OecdClassification = data.OecdClassification;
                    customReport.Emitter = Emitter as EscCommandEmitter;
                    customReport.SelfBilingNote = data.SelfBillingNote;
                    customReport.ResidueDate = data.ResidueDate;
                    customReport.OfflineTime = data.OfflineTime;
                    customReport.IIR = data.IIR;
                    customReport.PIN = data.PIN;
                    customReport.EOR = data.EOR;
                    customReport.SerialNo = data.SerialNo;
                    customReport.AdditionalPin = data.AdditionalPin;
                    customReport.RebateReason = data.RebateReason;
                    customReport.NonTaxableInvoiceReason = data.NonTaxableInvoiceReason;
                    customReport.NonTaxableInvoiceMark = data.NonTaxableInvoiceReasonMark;
                    customReport.NonTaxableReasonText = data.NonTaxableReasonText;
                    customReport.ExportRecorded = data.ExportRecorded;
                    customReport.SummaryExportRecorded = data.SummaryExportRecorded;
                    customReport.ExportRecordClosed = data.ExportRecordClosed;
                    customReport.SellerInvoiceNumber = data.SellerInvoiceNumber;
                    customReport.Kind = (int)data.Kind;
                    customReport.IOSSNumber = data.IOSSNumber;
                    customReport.EUSellerName = data.EUSellerName;
                    customReport.EUSellerAddress = data.EUSellerAddress;
                    customReport.EUSellerTaxSubject = data.EUSellerVATSubject;
                    customReport.Subsequent = data.Subsequent;
                    customReport.InvoiceNumber = data.Number;
                    customReport.UseApteka = Settings.UseApteka;
                    customReport.ShowQRDetails = Settings.ShowQRDetails;
                    customReport.WorkerIdHeader = data.IIC;
                    customReport.ZOIHeader = data.ZOI;
                    customReport.UpdateData();
                }
                else
                {
                    XtraReport rr = new();
                    var customReport = (InvoiceRegularReport)report;
                    if (!string.IsNullOrEmpty(reportId))
                    {
                        rr = await Task.Run(() => { return new LayoutReport(reportId); });
                        report = rr;

                        customReport = (InvoiceRegularReport)rr;

                        customReport.LoadData(data);

                    }
                    else
                    {
                        report = new InvoiceRegularReport();
                        customReport = (InvoiceRegularReport)report;
                        customReport.LoadData(data);
                    }

                }

                if (string.IsNullOrEmpty(printReason))
                {
                    printReason = "Print";
                }

                try
                {
                    // A copy is logged only when the export reports OK, and with the same type
                    // exclusions as for printing.
                    return await report.ExportToPdf(onPrintStatusChanged: (o, ea) =>
                    {
                        if (ea.StatusCode == PrintStatus.OK)
                        {
                            if (data.Type != InvoiceType.Print && data.Type != InvoiceType.TablePrint)
                            {
                                LogCopyPrinted(data);
                            }
                        }

                    });
                }
                catch (Exception ex)
                {

                    return null!;
                }
            }

        }
        catch (Exception e)
        {
            return null!;

        }

        return null!;
    }

    /// <summary>
    /// This needs no printer, because the delivery note goes straight to PDF. It returns null when
    /// an error occurs.
    /// </summary>
    public async Task<byte[]> PrintDeliveryNoteToPdf(
        DeliveryNoteDto data,
        string printerId = "",
        string reportId = "",
        bool saveSettings = false,
        string printReason = "")
    {
        try
        {
            DeliveryNoteReport report = new();
            report.LoadData(data);

            if (string.IsNullOrEmpty(printReason))
            {
                printReason = "Print";
            }

            try
            {
                return await report.ExportToPdf(onPrintStatusChanged: (o, ea) =>
                {
                });
            }
            catch (Exception ex)
            {

                return null!;
            }
        }
        catch (Exception e)
        {
            return null!;

        }
    }
#endif

    /// <summary>
    /// Fills the tax summary in two passes. The first pass groups ordinary items; the second groups
    /// Article 76a items into ReverseTaxes, using their original VAT rate and amount. A null
    /// document leaves everything unchanged.
    /// </summary>
    public static void CalculateDeliveryNoteVAT(ReportDeliveryNoteData document)
    {
        if (document == null)
        {
            return;
        }

        document.Taxes.Clear();
        var taxes = new List<ReportDocumentTax>();
        ProcessItems(document, taxes, false);

        // The order is by the rate text, not its numeric value, so the printed sequence follows
        // string comparison.
        foreach (var tax in taxes.OrderBy(o => o.Rate))
        {
            // Gross for the group is base plus VAT. For example, base 100.00 with VAT 20.00 gives
            // an Amount of 120.00.
            tax.Amount = tax.Base + tax.VATAmount;
            document.Taxes.Add(tax);
        }


        var reverseTaxes = new List<ReportDocumentTax>();
        ProcessItems(document, reverseTaxes, true);

        foreach (var tax in reverseTaxes.OrderBy(o => o.Rate))
        {
            tax.Amount = tax.Base + tax.VATAmount;
            document.ReverseTaxes.Add(tax);
        }
    }

    /// <summary>
    /// Adds the items whose Article76a flag equals isArticle76a into one entry per RateId. Article
    /// 76a items are grouped by their original rate id, so they never merge with ordinary items of
    /// the same current rate.
    /// </summary>
    private static void ProcessItems(ReportDeliveryNoteData document, List<ReportDocumentTax> taxes, bool isArticle76a)
    {
        foreach (var item in document.Items.Where(w => MatchesArticle76a(w, isArticle76a)))
        {
            if (document.Customer.VATLiability == Common.Enumerations.VATLiability.Yes)
            {
                item.IsCustomerVATLiable = true;
            }

            // Fills the base only when it is null, so an existing base of 0 is kept. CalculateVAT
            // instead also refills a zero base. For example, a ValueWithoutVAT of 5.00 and a
            // Quantity of 3 give 15.00.
            item.BaseValueWithoutVAT ??= item.ValueWithoutVAT * item.Quantity;

            string rateId = isArticle76a ? item.OriginalVATRateId! : item.VATRateId;
            string rate = isArticle76a ? item.OriginalVATRateString! : item.VATRateString;
            decimal? vatAmount = isArticle76a ? item.OriginalVATAmount : item.VATAmount;

            // SingleOrDefault throws if two entries ever share a RateId. The add-when-missing step
            // below keeps that from happening inside this list.
            var tax = taxes.SingleOrDefault(t => t.RateId == rateId);
            if (tax == null)
            {
                tax = new ReportDocumentTax
                {
                    Rate = rate,
                    RateId = rateId,
                    Amount = 0.0M,
                    Base = 0.0M,
                    VATAmount = 0.0M,
                    IsArticle76a = isArticle76a
                };
                taxes.Add(tax);
            }

            tax.Base += item.VATBase;
            tax.VATAmount += vatAmount;
        }
    }


    /// <summary>
    /// Builds one tax line per VATRateId, ordered by rate text, after clearing any previous lines.
    /// Items are summed in the order they appear, and a null VATRateId makes the dictionary lookup
    /// throw.
    /// </summary>
    public static void CalculateVAT<T, TItem>(T document, bool isFiscalInvoice)
        where T : ReportBaseData<TItem>
        where TItem : ReportBaseItem
    {
        if (document == null)
        {
            return;
        }

        document.Taxes.Clear();
        var taxDictionary = new Dictionary<string, ReportDocumentTax>();

        foreach (var item in document.Items)
        {
            // Both operands are plain bools, so the non-short-circuit & gives the same result as
            // &&. Reverse charge marks items as customer-liable only on fiscal invoices.
            if (document.Customer.VATLiability == Common.Enumerations.VATLiability.Yes & isFiscalInvoice)
            {
                item.IsCustomerVATLiable = true;
            }

            // A base that is null or zero is recomputed from the unit value times the quantity.
            if (item.BaseValueWithoutVAT.GetValueOrDefault() == 0.00M)
            {
                item.BaseValueWithoutVAT = item.ValueWithoutVAT * item.Quantity;
            }

            if (!taxDictionary.TryGetValue(item.VATRateId!, out ReportDocumentTax? tax))
            {
                tax = new ReportDocumentTax
                {
                    Rate = item.VATRateString!,
                    RateId = item.VATRateId,
                    Amount = 0.0M,
                    Base = 0.0M,
                    VATAmount = 0.0M
                };
                taxDictionary.Add(item.VATRateId!, tax);
            }

            tax.Base += item.VATBase;
            tax.VATAmount += item.VATAmount;
        }

        foreach (var tax in taxDictionary.Values.OrderBy(o => o.Rate))
        {
            tax.Amount = tax.Base + tax.VATAmount;
            document.Taxes.Add(tax);
        }
    }

    /// <summary>
    /// Groups item discounts by percentage and appends them to Discounts in ascending order. The
    /// list is not cleared first, so calling this twice adds the lines twice.
    /// </summary>
    public void CalculateDiscounts<T, TItem>(T document) where T : ReportBaseData<TItem> where TItem : ReportBaseItem
    {
        if (document == null)
        {
            return;
        }

        Dictionary<decimal, ReportDocumentDiscount> discountsByPercent = [];
        // This is true when CustomerId is null or empty. The branch below runs on that value as
        // computed.
        bool customerExists = string.IsNullOrEmpty(document.CustomerId);

        decimal documentDiscountPercent = document.DiscountPercent ?? 0.00M;

        foreach (var item in document.Items!)
        {
            decimal itemBase = item.BaseValue ?? 0.00M;
            decimal itemBaseWithoutVAT = item.BaseValueWithoutVAT ?? 0.00M;
            decimal itemValue = item.Value ?? 0.00M;
            decimal itemValueWithoutVAT = item.ValueWithoutVAT ?? 0.00M;
            decimal itemDiscountPercent = item.DiscountPercent ?? 0.00M;

            // Items with neither an item discount nor a document discount produce no discount
            // line.
            if (itemDiscountPercent == 0.00M && documentDiscountPercent == 0.00M)
            {
                continue;
            }

            // Skipping a zero base keeps the percentage formulas below from dividing by zero.
            if (itemBase == 0M)
            {
                continue;
            }

            decimal discountPercent;
            bool conflict;

            if (customerExists)
            {
                bool hasDocumentDiscount = documentDiscountPercent != 0.00M;
                bool hasItemDiscount = itemDiscountPercent != 0.00M;

                // The XOR is true when exactly one of the two discounts is set, and then that one
                // is used as given. When both are set, the effective percentage is derived from
                // the values instead.
                conflict = hasDocumentDiscount ^ hasItemDiscount;

                if (conflict)
                {
                    discountPercent = hasDocumentDiscount ? documentDiscountPercent : itemDiscountPercent;
                }
                else
                {
                    // For example, a base of 50.00 and a value of 45.00 give (5 / 50) * 100 =
                    // 10.0, rounded to one decimal place.
                    discountPercent = Math.Round((itemBase - itemValue) / itemBase * 100, 1);
                }
            }
            else
            {
                discountPercent = Math.Round((itemBase - itemValue) / itemBase * 100, 1);
            }

            // A percentage that rounds to 0.0 adds no line, even if the base and value differ
            // slightly.
            if (discountPercent == 0.00M)
            {
                continue;
            }


            // The discount amounts are the base minus the value, both gross and net, so the
            // summary shows how much was taken off, not the item totals.
            AddDiscount(discountPercent, discountBase: itemBase - itemValue, discountBaseWithoutVAT: itemBaseWithoutVAT - itemValueWithoutVAT,
                discountsByPercent: discountsByPercent);
        }

        document.Discounts.AddRange(discountsByPercent.Values.OrderBy(x => x.Percent));
    }

    #region Settings

    /// <summary>
    /// Uses the stored DefaultPrinter when no printer is passed in. An id that does not match any
    /// cached POS printer is replaced with an empty string.
    /// </summary>
    public async Task<PrintSettingsDto> GetDefaultSettings(string selectedPrinter = "")
    {
        if (string.IsNullOrEmpty(selectedPrinter))
        {
            var defaultPrinter = await ParamService.GetParameter("DefaultPrinter");
            selectedPrinter = defaultPrinter ?? string.Empty;
        }

        var printers = await this.PosHardwareCacheService.GetPosPrinters();
        if (!printers.Any(w => w.Id == selectedPrinter))
        {
            selectedPrinter = string.Empty;
        }


        PrintSettingsDto fiscalSettings = new()
        {
            SelectedPrinter = selectedPrinter
        };

        return fiscalSettings;
    }
    #endregion
}
