/*
 * Predicates and one async helper for printing: they pick printers by paper type or id, filter
 * report items and taxes, and match countries. The paper-type checks parse the printer's JSON
 * settings on every call. FillVoucherClause looks up an item by code through the mediator and
 * writes onto the item passed in.
 */
using System.Text.Json;
using MediatR;

using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Presentation.Client.Services;

public partial class PosPrintService : IPosPrintService
{
    #region Printer selection

    private static bool IsThermalPrinter(PosHardwareDto printer)
    {
        // Malformed JSON throws here; only a JSON null yields null, which counts as not thermal.
        var hwSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printer.Settings);
        if (hwSettings == null) return false;

        return hwSettings.PrintType == PaperType.ROLLPAPER;
    }

    private static bool IsA4Printer(PosHardwareDto printer)
    {
        var hwSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printer.Settings);
        if (hwSettings == null) return false;

        return hwSettings.PrintType == PaperType.A4;
    }

    /// <summary>
    /// The returned predicate uses ordinal, case-sensitive string equality on Id.
    /// </summary>
    private static Func<PosHardwareDto, bool> PrinterById(string printerId)
    {
        return w => w.Id == printerId;
    }

    #endregion

    #region Report item helpers

    private static bool IsAdvanceDeduction<TItem>(TItem item)
        where TItem : ReportBaseItem
    {
        // All four conditions must hold, so Value -50 with AdvanceYear 0 is not a deduction.
        return item.Type == "V"
            && item.Value < 0
            && item.AdvanceYear > 0
            && !string.IsNullOrEmpty(item.AdvanceNumber);
    }

    private static bool MatchesArticle76a(ReportDeliveryNoteItem item, bool isArticle76a)
    {
        // Passing false selects every item whose transaction type is anything other than
        // Article76a.
        return (item.TransactionType == TransactionType.Article76a) == isArticle76a;
    }

    private static bool MatchesTax(ReportDocumentTax tax, string rateId, bool isArticle76a)
    {
        return tax.RateId == rateId && tax.IsArticle76a == isArticle76a;
    }

    private static bool IsCustomerCountry(CountryDto country, InvoiceDto data)
    {
        // The comparison is ordinal and case-sensitive, so "de" does not match "DE".
        return country.Code.Equals(data.CustomerCountry);
    }

    private async Task FillVoucherClause(ReportInvoiceItem item)
    {
        var itemsResult = await Mediator.Send(new GetItemsQuery { Id = item.ItemCode });
        // The clause is copied only when exactly one item is found, so zero or several matches
        // leave it unchanged. A null clause becomes an empty string.
        if (itemsResult != null && itemsResult.Data?.Count() == 1)
        {
            item.VoucherClause = itemsResult.Data.First().VoucherClause ?? "";
        }
    }

    #endregion
}
