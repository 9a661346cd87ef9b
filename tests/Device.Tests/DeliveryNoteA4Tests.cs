/*
 * Exports an A4 delivery note for a VAT-liable Slovenian buyer to PDF. It checks that the header
 * prints the buyer's VAT number with the SI prefix and without the "Davčna" label.
 */
using miteRen.Common.Enumerations;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using miteRen.Device.Windows;

namespace Device.Tests;

public class DeliveryNoteA4Tests
{
    [Fact]
    public async Task A4_header_after_a_receipt_shows_the_vat_id_of_a_vat_liable_buyer()
    {
        var data = new ReportDeliveryNoteData
        {
            DeliveryNoteNumber = 3,
            Year = 2026,
            CustomerId = "K1",
            Customer = new ReportCustomer { Id = "K1", Name = "Novak d.o.o.", VAT = "87654321", VATLiability = VATLiability.Yes },
        };
        data.Items.Add(new ReportDeliveryNoteItem { Name = "Kava", Quantity = 1, Price = 1.60m, Value = 1.60m, BaseValue = 1.60m });

        // ExportPdf registers FormatString first, as a receipt printed before does
        using var pdf = await InvoicePdfTests.ExportPdf(factory => new DeliveryNoteA4Report(new PosReportProvider(), factory, Country.Slovenia, new PosReportModel(), data));
        // The text of every page is joined, so the checks do not depend on where the pages break.
        var text = string.Join("\n", pdf.GetPages().Select(p => p.Text));
        Assert.Contains("SI87654321", text);
        // The VAT id must appear only in its prefixed form, without the label word.
        Assert.DoesNotContain("Davčna", text);
    }
}
