/*
 * Builds DevExpress invoice reports from hand-made report data, lays them out, exports them to PDF
 * through one shared helper and reads the PDF back with PdfPig. The helper registers FormatString
 * first and creates the report with a localizer factory backed by an in-memory cache. It then
 * hands the opened document to the caller, who disposes it. The tests cover a receipt-width
 * invoice with two item lines and their positions, an invoice carrying a card slip, and the A4
 * header for a VAT-liable buyer.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using miteRen.Device.Common.Utilities;
using miteRen.Device.Windows;
using DevExpress.XtraReports.UI;
using UglyToad.PdfPig;

namespace Device.Tests;

public class InvoicePdfTests
{
    /// <summary>Lays out a report and exports it as the program's PDF export does, after a receipt has registered
    /// FormatString (which every #code# field is wrapped in), and opens the PDF.</summary>
    internal static async Task<PdfDocument> ExportPdf(Func<JsonStringLocalizerFactory, XtraReport> create)
    {
        FormatStringFuntion.Register();
        using var report = create(new JsonStringLocalizerFactory(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()))));
        using var ms = new MemoryStream();
        // The document has to be laid out before ExportToPdfAsync runs, so the two awaits stay in
        // this order.
        await report.CreateDocumentAsync();
        await report.ExportToPdfAsync(ms);
        // The PDF is opened from a copy of the stream's bytes, so it stays usable after the stream
        // is disposed on return.
        return PdfDocument.Open(ms.ToArray());
    }

    [Fact]
    public async Task Invoice_report_exports_a_pdf_holding_its_item_lines()
    {
        var model = new PosReportModel { ReportName = "Invoice", ReportLineCharCount = 40, ReportWidthInMM = 80 };
        var line = new SegmentedLine(40, 0);
        // The line holds two columns in 40 characters. The name field starts at 0 and takes 24
        // characters, and the value field starts at 26 and takes 14, right-aligned: 24 + 2 gap +
        // 14 = 40.
        line.AddColumn("#105#", 0, 24, Align.Left, "");
        line.AddColumn("#111#", 26, 14, Align.Right, "");
        model.ItemLines.Add(line);

        // TotalPayment equals the sum of the item values: 3.20 + 2.50 = 5.70.
        var data = new ReportInvoiceData { InvoiceNumber = 17, Year = 2026, BusinessPremiseId = "P1", ElectronicDeviceId = "B2", TotalPayment = 5.70m };
        data.Items.Add(new ReportInvoiceItem { Name = "Espresso", Quantity = 2, Price = 1.60m, Value = 3.20m, BaseValue = 3.20m });
        data.Items.Add(new ReportInvoiceItem { Name = "Rogljic", Quantity = 1, Price = 2.50m, Value = 2.50m, BaseValue = 2.50m });

        using var pdf = await ExportPdf(factory => new InvoiceReport(new PosReportProvider(), factory, model, data, Country.Slovenia));
        var text = string.Join("\n", pdf.GetPages().Select(p => p.Text));
        Assert.Contains("Espresso", text);
        Assert.Contains("3,20", text);
        Assert.Contains("Rogljic", text);
        Assert.Contains("2,50", text);
        Assert.Contains("5,70", text);

        // the value sits on its item's line, to the right of the name
        var words = pdf.GetPage(1).GetWords().ToList();
        var name = words.First(w => w.Text == "Espresso");
        var value = words.First(w => w.Text == "3,20");
        // An equal bottom edge, to one decimal place, means the value sits on the same line as its
        // name.
        Assert.Equal(name.BoundingBox.Bottom, value.BoundingBox.Bottom, 1);
        Assert.True(value.BoundingBox.Left > name.BoundingBox.Right);
    }

    [Fact]
    public async Task Invoice_with_a_card_slip_holding_only_the_last_four_digits_is_built()
    {
        var model = new PosReportModel { ReportName = "Invoice", ReportLineCharCount = 40, ReportWidthInMM = 80 };
        // The slip is a JSON array whose card number holds only four digits. The test only checks
        // that the PDF is built and shows invoice number 19.
        var data = new ReportInvoiceData { InvoiceNumber = 19, Year = 2026, PosTerminalSlip = "[{\"LocalPrint\":true,\"CompanyName\":\"VISA\",\"CardNumber\":\"1234\"}]" };

        using var pdf = await ExportPdf(factory => new InvoiceReport(new PosReportProvider(), factory, model, data, Country.Slovenia));
        Assert.Contains("19", pdf.GetPage(1).Text);
    }

    [Fact]
    public async Task A4_invoice_header_shows_the_vat_id_of_a_vat_liable_buyer()
    {
        var data = new ReportInvoiceData
        {
            InvoiceNumber = 18,
            Year = 2026,
            CustomerId = "K1",
            Customer = new ReportCustomer { Id = "K1", Name = "Novak d.o.o.", VAT = "87654321", VATLiability = VATLiability.Yes },
        };
        data.Items.Add(new ReportInvoiceItem { Name = "Kava", Quantity = 1, Price = 1.60m, Value = 1.60m, BaseValue = 1.60m });

        using var pdf = await ExportPdf(factory => new InvoiceA4Report(new PosReportProvider(), factory, new PosReportModel(), data, Country.Slovenia));
        var text = string.Join("\n", pdf.GetPages().Select(p => p.Text));
        Assert.Contains("SI87654321", text);
        Assert.DoesNotContain("Davčna", text);
    }
}
