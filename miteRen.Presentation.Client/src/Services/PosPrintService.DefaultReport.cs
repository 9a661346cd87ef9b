/*
 * Chooses a printer by paper type for delivery-note PDF output, builds the default thermal invoice
 * layout as JSON, adds up discount totals per percentage, and shows a print error dialog.
 * PrintDeliveryNoteToPdf reads the printer list and the default delivery-note definition, then
 * passes both to an overload that takes a printer id. GetDefaultInvoiceReport builds header, item
 * and footer lines on a fixed 48-character grid. It rescales them only when another width is asked
 * for, then serializes the model. The semaphore and Mapper are static, so every instance shares
 * them.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Utilities;
using miteRen.Common;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using System.Text.Json;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Interfaces;
using System;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Text.Json.Nodes;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Services.Dialog;

namespace miteRen.Presentation.Client.Services;

/// <summary>
/// Client-side POS printing service. Prints directly via device dispatcher.
/// </summary>
public partial class PosPrintService : IPosPrintService
{

    /// <summary>Prevents concurrent print operations — only one can execute at a time.</summary>
    private static readonly SemaphoreSlim _printSemaphore = new(1, 1);

    #region Shared Mappings and loaders
    /// <summary>
    /// The null! initializer only silences the nullable warning, so the property stays null until
    /// something assigns it.
    /// </summary>
    private static IMapper Mapper { get; set; } = null!;
    #endregion    
    
    #region ShowPrintInternalError

    /// <summary>Shows a client-side internal print error dialog.</summary>
    private Task ShowPrintInternalError() =>
        DialogService.ShowMessageBox(
            title: Loc.GetInvoicesPrintError(),
            message: Loc.GetInvoicesPrintErrorMessage(),
            "OK");
    #endregion
    
    #region PrintDeliveryNoteToPdf
    /// <summary>
    /// The A4 flag only picks which paper type to prefer. If no printer has that type, the first
    /// printer in the list is used. With no printers at all, an empty id is passed on, and a
    /// missing default definition becomes an empty string.
    /// </summary>
    public async Task<byte[]> PrintDeliveryNoteToPdf(DeliveryNoteDto data, bool A4)
    {
        List<PosHardwareDto> Printers = await GetPrinters();
        string? reportDefinition = ParametersLoader.DefaultReports.DefaultDeliveryNoteReport;

        if (A4)
        {
            // ToList runs the filter over every printer before FirstOrDefault, so each printer's
            // Settings JSON is deserialized. A deserialization exception is not caught here and
            // leaves the method.
            PosHardwareDto? _Printer = Printers.Where(p =>
            {
                var settings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(p.Settings);
                return settings is not null && settings.PrintType == PaperType.A4;
            }).ToList().FirstOrDefault() ?? Printers.FirstOrDefault();
            return await PrintDeliveryNoteToPdf(data, _Printer?.Id ?? string.Empty, reportDefinition ?? string.Empty, false, "");

        }
        else
        {
            // This is the same selection as the A4 branch, but it matches ROLLPAPER settings
            // instead.
            var _Printer = Printers.Where(p =>
            {
                var settings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(p.Settings);
                return settings is not null && settings.PrintType == PaperType.ROLLPAPER;
            }).ToList().FirstOrDefault() ?? Printers.FirstOrDefault();

            return await PrintDeliveryNoteToPdf(data, _Printer?.Id ?? string.Empty, reportDefinition ?? string.Empty, false, "");

        }
    }

    #endregion

    #region GetDefaultInvoiceReport
    /// <summary>
    /// Dynamically builds the default thermal invoice report definition using centralized
    /// <see cref="ReportInvoiceItem"/> field metadata for item column captions.
    /// Header and footer lines remain hard-coded (they don't map to ReportInvoiceData metadata).
    /// </summary>
    private string GetDefaultInvoiceReport(int charCount)
    {
        List<ReportFieldNode> headerFieldList = ReportFieldsReflectionHelper.GetFieldList(new ReportInvoiceData().GetType()).ToList();
        // The item field metadata is searched by CodeId further down, so the item column captions
        // follow whatever ReportInvoiceItem declares.
        List<ReportFieldNode> itemFieldList = ReportFieldsReflectionHelper.GetFieldList(new ReportInvoiceItem().GetType()).ToList();

        List<SegmentedLine> segmentedLineList = new List<SegmentedLine>();

        // The header lines are numbered 1 to 6 in order. Each text line holds one bold expression
        // column starting at position 10 with width 28, centred.
        var invoiceLine = new SegmentedLine(48, 1);
        invoiceLine.AddColumn("#253#", 10, 28, Align.Center, "", settings =>
        {
            settings.IsBold = true;
            settings.isExpression = true;
        });
        segmentedLineList.Add(invoiceLine);

        invoiceLine = new SegmentedLine(48, 2);
        invoiceLine.AddColumn("#254# + ' ' + #257#", 10, 28, Align.Center, "", settings =>
        {
            settings.IsBold = true;
            settings.isExpression = true;
        });
        segmentedLineList.Add(invoiceLine);

        invoiceLine = new SegmentedLine(48, 3);
        invoiceLine.AddColumn("#255# + ' ' + #258#", 10, 28, Align.Center, "", settings =>
        {
            settings.IsBold = true;
            settings.isExpression = true;
        });
        segmentedLineList.Add(invoiceLine);

        invoiceLine = new SegmentedLine(48, 4);
        invoiceLine.AddColumn("#261#", 10, 28, Align.Center, "", settings =>
        {
            settings.IsBold = true;
            settings.isExpression = true;
        });
        segmentedLineList.Add(invoiceLine);

        invoiceLine = new SegmentedLine(48, 5);
        // Iif picks one of two labelled values depending on whether field #266# is true, so only
        // one of the two identifiers is printed.
        invoiceLine.AddColumn("Iif(#266# == true, 'ID št. za DDV ' + #267#, 'Davčna številka ' + #252#)", 10, 28, Align.Center, "", settings =>
        {
            settings.IsBold = true;
            settings.isExpression = true;
        });
        segmentedLineList.Add(invoiceLine);

        invoiceLine = new SegmentedLine(48, 6);
        segmentedLineList.Add(invoiceLine);

        // Item lines — captions sourced dynamically from ReportInvoiceItem field metadata
        invoiceLine = new SegmentedLine(48, 1);

        invoiceLine.AddColumn("#103#", 0, 9, Align.Left, "", p =>
        {
            // First() throws if no item field has CodeId 103, so removing or renumbering that
            // field breaks report generation. The same applies to the other caption lookups below.
            p.Caption = itemFieldList.Where(w => w.Metadata.CodeId == "103").Select(s => s.Metadata.CaptionLocalizerField).First();
            p.isExpression = true;
        });

        invoiceLine.AddColumn("#105#", 10, 38, Align.Left, "", p =>
        {
            p.Caption = itemFieldList.Where(w => w.Metadata.CodeId == "105").Select(s => s.Metadata.CaptionLocalizerField).First();
            p.isExpression = true;
        });

        // The model is fixed at 48 characters here. All the hard-coded positions assume this width
        // until the scaling step below.
        var itemDefinition = new PosReportModel { ReportLineCharCount = 48, ReportType = "ESC" };

        itemDefinition.ItemLines.Add(invoiceLine);

        // The columns of the second item line tile the full width: 0+9 leaves position 9 as a gap,
        // then 10+6=16, 16+3=19, 19+13=32, 32+3=35, and 35+13=48. Changing one width means
        // shifting the start positions that follow it.
        invoiceLine = new SegmentedLine(48, 2);

        invoiceLine.AddColumn("#110#", 0, 9, Align.Left, "", p =>
        {
            p.Caption = itemFieldList.Where(w => w.Metadata.CodeId == "110").Select(s => s.Metadata.CaptionLocalizerField).First();
            p.isExpression = true;
        });

        invoiceLine.AddColumn("#104#", 10, 6, Align.Left, "", p =>
        {
            p.Caption = itemFieldList.Where(w => w.Metadata.CodeId == "104").Select(s => s.Metadata.CaptionLocalizerField).First();
            p.isExpression = true;
        });

        // The "*" and "=" columns are literal text, so they get no caption or expression settings.
        invoiceLine.AddColumn("*", 16, 3, Align.Center);

        invoiceLine.AddColumn("#119#", 19, 13, Align.Right, "", p =>
        {
            p.Caption = itemFieldList.Where(w => w.Metadata.CodeId == "119").Select(s => s.Metadata.CaptionLocalizerField).First();
            p.isExpression = true;
        });

        invoiceLine.AddColumn("=", 32, 3, Align.Center);

        invoiceLine.AddColumn("#120#", 35, 13, Align.Right, "", p =>
        {
            p.Caption = itemFieldList.Where(w => w.Metadata.CodeId == "120").Select(s => s.Metadata.CaptionLocalizerField).First();
            p.isExpression = true;
        });

        itemDefinition.ItemLines.Add(invoiceLine);

        // Footer lines — hard-coded (not item/header fields)
        invoiceLine = new SegmentedLine(48, 1);
        // The footer is localized text centred across the whole 48-character line.
        invoiceLine.AddColumn(Loc.GetPosHardwareDefaultFooter(), 0, 48, Align.Center);
        itemDefinition.FooterLines.Add(invoiceLine);

        // Add the hard-coded header lines

        foreach (SegmentedLine line in segmentedLineList)
        {
            // Header lines are copied in list order, so the line numbers given at construction
            // stay in ascending order.
            itemDefinition.HeaderLines.Add(line);
        }

        // For a width of 48 the hand-set positions are kept exactly. For any other width, such as
        // 32, the count is updated first and then ScaleLines adjusts the lines.
        if (charCount != 48)
        {
            itemDefinition.ReportLineCharCount = charCount;
            itemDefinition.ScaleLines();
        }
        // SerializeLines runs on both paths and after any scaling, so what it produces reflects
        // the final widths before the model is turned into JSON.
        itemDefinition.SerializeLines();

        return JsonSerializer.Serialize(itemDefinition);
    }
    #endregion


    #region CalculateDiscountVAT
    /// <summary>Accumulates discount amounts by discount percentage.</summary>
    private void CalculateDiscountVAT<T, TItem>(decimal discountPercent,
        decimal discountValue, decimal discountValueWithoutVAT, ref LocalData<T, TItem> localData)
        where T : ReportBaseData<TItem> where TItem : ReportBaseItem
    {
        // Totals are keyed by exact percent. The first item with a given percent creates a zero
        // entry whose decimal count comes from the parameters, defaulting to 2 when they are
        // absent. For example, two 10% discounts of 5.00 and 3.00 end up as one entry with Amount
        // 8.00.
        if (!localData.discountsByPercent.TryGetValue(discountPercent, out var discount))
        {
            discount = new ReportDocumentDiscount(ParametersLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2)
            {
                Percent = discountPercent,
                AmountWithoutVAT = 0,
                Amount = 0
            };
            localData.discountsByPercent[discountPercent] = discount;
        }

        // Amounts are only ever added, never reset, so totals build up across calls that share the
        // same localData.
        discount.AmountWithoutVAT += discountValueWithoutVAT;
        discount.Amount += discountValue;
    }

    #endregion
}
