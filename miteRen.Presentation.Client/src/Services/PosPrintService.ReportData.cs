/*
 * Collects and shapes the data that POS printing needs. It stores default printer and report
 * choices as parameters, fills a report's company, warehouse and branch-office details, and
 * records print copies through CopyProxy. It also builds a fixed sample invoice, prints gift-card
 * receipts and creates invoice and inventory PDFs. Gift-card printing chooses a printer from
 * GetPrinters, builds a line layout sized to that printer and calls SetPrinter. It then sends the
 * job to either the XtraReport path or the ESC path, depending on the printer driver.
 */
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using LinqToDB.Async;
using Microsoft.Extensions.Configuration;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using miteRen.Device.Common.Utilities;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.JavaScript;
using System.Text.Json;

namespace miteRen.Presentation.Client.Services;

public partial class PosPrintService : IPosPrintService
{
    /// <summary>
    /// Each of the three choices is saved only if it is non-empty, exists in its table and differs
    /// from the stored parameter. A printer ID is checked against PosHardware, and both report IDs
    /// are checked against PosReport. Any ID that fails these checks is skipped silently, and the
    /// other choices are still processed.
    /// </summary>
    public async Task SetDefaultSettings(PrintSettingsDto PrintSettings)
    {
        // When all three values are empty, the method returns before a database context is opened.
        if (string.IsNullOrEmpty(PrintSettings.SelectedPrinter) && string.IsNullOrEmpty(PrintSettings.SelectedReport) && string.IsNullOrEmpty(PrintSettings.SelectedA4Report))
            return;

        await using var Context = await ContextFactory.CreateDbContextAsync();
        if (!string.IsNullOrEmpty(PrintSettings.SelectedPrinter) && await Context.PosHardware.Where(w => w.Id == PrintSettings.SelectedPrinter).AnyAsync())
        {
            // Reading the parameter before writing it avoids a save when the value has not
            // changed.
            if (await ParamService.GetParameter("DefaultPrinter") != PrintSettings.SelectedPrinter)
                await ParamService.SaveParameter("DefaultPrinter", PrintSettings.SelectedPrinter);
        }
        if (!string.IsNullOrEmpty(PrintSettings.SelectedReport) && await Context.PosReport.Where(w => w.Id == PrintSettings.SelectedReport).AnyAsync())
        {
            if (await ParamService.GetParameter("DefaultReport") != PrintSettings.SelectedReport)
                await ParamService.SaveParameter("DefaultReport", PrintSettings.SelectedReport);
        }
        if (!string.IsNullOrEmpty(PrintSettings.SelectedA4Report) && await Context.PosReport.Where(w => w.Id == PrintSettings.SelectedA4Report).AnyAsync())
        {
            if (await ParamService.GetParameter("DefaultReportA4") != PrintSettings.SelectedA4Report)
                await ParamService.SaveParameter("DefaultReportA4", PrintSettings.SelectedA4Report);
        }
    }
    /// <summary>
    /// The data is left unchanged when it is null, when there is no app context, or when no current
    /// POS device is set. Any exception is caught and ignored, so fields set before the failure
    /// keep their values and the caller gets no error.
    /// </summary>
    public async Task LoadCompanyInfo<TItem>(ReportBaseData<TItem> data) where TItem : ReportBaseItem
    {
        if (data == null)
            return;

        if (AppContext.HasContext)
        {
            try
            {
                if (AppContext.CurrentPosDevice != null)
                {
                    string? infoJson = string.Empty;
                    await using var Context = await ContextFactory.CreateDbContextAsync();
                    // Company info is kept as JSON in a Parameter row named "CompanyInfoDto",
                    // scoped to the current device's company ID. It is mapped into ReportCompany
                    // only when a non-empty value is found.
                    var entity = await Context.Parameter.FirstOrDefaultAsync(w => w.Name == "CompanyInfoDto" && w.CompanyId == AppContext.CurrentPosDevice.CompanyID);
                    if (entity != null)
                        infoJson = entity.Value;

                    if (!string.IsNullOrEmpty(infoJson))
                    {
                        CompanyInfoDto CompInfo = JsonSerializer.Deserialize<CompanyInfoDto>(infoJson)!;
                        data.Company = Mapper.Map<ReportCompany>(CompInfo);
                    }
              

                    // The warehouse is found from the device's business premise and electronic
                    // device IDs. If the query returns nothing, the warehouse code and name become
                    // empty strings.
                    var query = new GetWarehouseQuery()
                    {
                        BusinessPremiseId = AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                        ElectronicDeviceID = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
                    };
                    var model = await Mediator.Send(query);
                    data.Company!.WarehouseId = model?.Code ?? string.Empty;
                    data.Company!.WarehouseName = model?.Name ?? string.Empty;

                    // Branch-office fields are copied only when ParametersLoader has a branch
                    // office loaded. Otherwise those fields keep whatever values they already had.
                    if (ParametersLoader.BranchOffice != null)
                    {
                        data.Company.BranchOfficeId = ParametersLoader.BranchOffice.Id;
                        data.Company.BranchOfficeName = ParametersLoader.BranchOffice.Name;
                        data.Company.BranchOfficeAddress = ParametersLoader.BranchOffice.Address;
                        data.Company.BranchOfficePostalCode = ParametersLoader.BranchOffice.PostalCode;
                        data.Company.BranchOfficeName2 = ParametersLoader.BranchOffice.Name2;
                        data.Company.BranchOfficeCity = ParametersLoader.BranchOffice.City;
                        data.Company.BranchOfficeWebpage = ParametersLoader.BranchOffice.Webpage;
                        data.Company.BranchOfficeEmail = ParametersLoader.BranchOffice.Email;
                        data.Company.BranchOfficePhoneNumber = ParametersLoader.BranchOffice.PhoneNumber;
                    }
                }
            }
            catch { }
        }
    }

    private Task<int> GetPrintCopyNumber(string invoiceId)
    {
        return CopyProxy.GetPrintCopyNumber(invoiceId);
    }

    /// <summary>
    /// Records an invoice print copy by passing DocumentType.Invoice to AddPrintCopy.
    /// </summary>
    public ValueTask<bool> AddInvoicePrintCopy(string documentId, string printReason = "")
    {
        return AddPrintCopy(documentId, miteRen.Common.Enumerations.DocumentType.Invoice, printReason);
    }

    /// <summary>
    /// When CopyProxy is null, false is returned and no copy is recorded. Otherwise the proxy's
    /// task is wrapped in a ValueTask.
    /// </summary>
    private ValueTask<bool> AddPrintCopy(string documentId, DocumentType documentType, string printReason = "")
    {
        if (CopyProxy == null)
            return ValueTask.FromResult(false);

        return new ValueTask<bool>(CopyProxy.AddPrintCopy(documentId, documentType, printReason));
    }

    /// <summary>
    /// Returns a fixed sample invoice. Only the UUIDs, the current date and time, and the year
    /// change between calls; every other value is a constant.
    /// </summary>
    public InvoiceDto GetDefaultData()
    {
        InvoiceDto Data = new InvoiceDto
        {
            BusinessPremiseId = "001",
            ElectronicDeviceId = "001",
            CashierId = GuidHelper.GetUUID(),
            CustomerId = GuidHelper.GetUUID(),
            InvoiceNumber = 1,
            IssueDateTime = DateTime.Now,
            DiscountPercent = 5.0m,
            InternalInvoiceNumber = "1",
            Year = DateTime.Now.Year,
            ZOI = "6001eb006fa134348f12891a340662a2",
            EOR = "dabb022f-d5dd-4362-b9cc-fa9fe45bca22",
            PrintCopies =
            [
                new DocumentPrintCopyDto
                {
                    // The single sample print copy uses copy number 0.
                    CopyNumber = 0,
                    CreatedDate = DateTime.Now,
                    Id = GuidHelper.GetUUID()
                },
            ],

            HeaderDescription = "Tole je test opisa v glavi ki naj bo kar malenkost daljši, zato da vidimo kako deluje prelom",
            FooterDescription = "Tale pa je test opisa v nogi ki ni prav dolg",
            CustomerAddress = "Ulica Testiranja 1a",
            CustomerName = "Testni kupec",
            CustomerPost = "4290",
            CustomerCity = "Tržič",
            CustomerVAT = "12345678"
        };

        // The sample item values agree with each other. For the first item, 12 × 3.79 = 45.48, and
        // its VAT base of 37.32 (12 × 3.11) plus 8.16 VAT also gives 45.48. For the second item,
        // 100 × 2.61 = 261, which equals 214 base plus 47 VAT.
        Data.Items =
        [
                new InvoiceItemDto
                {
                    Id = GuidHelper.GetUUID(),
                    ItemCode = "000001",
                    Name = "Testni artikle 1",
                    BasePrice = 3.99m,
                    Price = 3.79m,
                    PriceWithoutVAT = 3.11m,
                    BasePriceWithoutVAT = 3.27m,
                    Quantity = 12.0m,
                    BaseValue = 47.88m,
                    Value = 45.48m,
                    VATAmount = 8.16m,
                    VATBase = 37.32m,
                    VATRate = 22.0m,
                    VATRateId = "S",
                    MeasurementUnit = "KOS",
                    ValueWithoutVAT = 37.32m,
                },
                new InvoiceItemDto
                {
                    Id = GuidHelper.GetUUID(),
                    ItemCode = "012345",
                    Name = "Testni artikel 2 z daljšim nazivom, da ga vidimo v večih vrsticah",
                    DiscountPercent = 10m,
                    BasePrice = 3.05m,
                    Price = 2.61m, 
                    PriceWithoutVAT = 2.14m,
                    BasePriceWithoutVAT = 2.5m,
                    Quantity = 100.0m,
                    BaseValue = 305.0m,
                    Value = 261.0m,
                    VATAmount = 47.00m,
                    VATBase = 214.00m,
                    VATRate = 22.0m,
                    VATRateId = "S",
                    MeasurementUnit = "KOS",
                    ValueWithoutVAT = 214.0m,
                }
        ];

        // The two payments, 200 + 106.48 = 306.48, add up to the item values 45.48 + 261.
        Data.Payments =
        [
            new InvoicePaymentDto
            {
                Amount = 200.0m,
                PaymentMethod = "Gotovina"
            },
            new InvoicePaymentDto
            {
                Amount = 106.48m,
                PaymentMethod = "MasterCard"
            }
        ];

        return Data;
    }

    /// <summary>
    /// A null gift card returns at once, and neither callback is invoked. An empty printerId
    /// selects the first printer. First throws when no printers exist or the ID matches none, and
    /// that error is caught and rethrown below.
    /// </summary>
    public async Task PrintGiftCardRecepit(GiftCardSaleDto? GiftCard, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string printerId = "")
    {
        try
        {
            if (GiftCard == null)
                return;

            var printers = await GetPrinters();

            if (string.IsNullOrEmpty(printerId))
                printerId = printers.First().Id;

            var p = printers.Where(w => w.Id == printerId).First();
            // The printer's Settings JSON supplies the line width. When the settings or
            // LineCharCount are missing, a width of 42 is used throughout the layout.
            var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(p.Settings);

            PosReportModel model = new PosReportModel
            {
                ReportLineCharCount = printerSettings?.LineCharCount ?? 42,
                ReportType = "ESC",
                DocumentType = ReportType.GiftCard
            };

            SegmentedLine line = new SegmentedLine(printerSettings?.LineCharCount ?? 42, 1);
            // The label column starts at 0 and takes three quarters of the width, using integer
            // division. For 48 characters, 48 / 4 = 12 and 12 × 3 = 36, so the label spans 0–35
            // and the value gets the last 12 characters.
            line.AddColumn("#103#", 0, ((printerSettings?.LineCharCount ?? 42) / 4) * 3, Align.Left, "", s => { s.Caption = "Št. darilne kartice"; s.isExpression = true; });
            // With 42 characters, the value column starts at 30, fills the remaining 12 and is right-aligned.
            line.AddColumn("#106#", ((printerSettings?.LineCharCount ?? 42) / 4) * 3, (printerSettings?.LineCharCount ?? 42) - ((printerSettings?.LineCharCount ?? 42) / 4) * 3, Align.Right, "", s => { s.Caption = "Vrednost"; s.isExpression = true; });

            model.ItemLines.Add(line);         

            if (model != null && p != null)
            {
                // The lines are deserialized before the driver check, so both print paths work
                // from the same prepared model.
                model.DeserializeLines();
                // Windows-driver printers render through an XtraReport, which receives the finish
                // and failure callbacks. Every other driver goes through PrintESCReport, which is
                // not given the callbacks. Both paths call SetPrinter first so that the chosen
                // printer is used.
                if (p.PrinterDriverId == Device.Common.PrinterDriver.WINDOWS)
                {
                    SetPrinter(p);
                    var xtraReport = await GetReport(model, GiftCard);
                    if (xtraReport != null)
                        await PrintXtraReport(xtraReport, GiftCard.Id, DocumentType.GiftCard, onPrintFinished, onPrintingFailed);
                }
                else
                {
                    SetPrinter(p);
                    await PrintESCReport(model, GiftCard);
                }
            }
        }
        catch (Exception ex) 
        {
            // Any failure in this method is rethrown as a UserFriendlyException that carries the
            // original message.
            throw new UserFriendlyException(ex.Message, "Error printing");
        }
    }

    /// <summary>
    /// A failure while loading printers is ignored, which leaves the list empty and the printer ID
    /// empty. Both branches pick the first RawPrinter device; only the report ID differs, A4
    /// invoice or default invoice. A missing default becomes an empty string.
    /// </summary>
    public async Task<byte[]> PrintInvoiceToPdf(InvoiceDto data, bool A4)
    {
        List<PosHardwareDto> printers = new List<PosHardwareDto>();
        try
        {
            printers = await GetPrinters();
        }
        catch { }

        if (A4)
        {
            var p = printers.Where(w => w.DeviceInterface == miteRen.Device.Common.Enums.PosDeviceInterface.RawPrinter).FirstOrDefault();
            return await PrintInvoiceToPdf(data, p?.Id ?? string.Empty, ParametersLoader.DefaultReports.DefaultA4InvoiceReport ?? string.Empty, false);
        }
        else
        {
            var p = printers.Where(w => w.DeviceInterface == miteRen.Device.Common.Enums.PosDeviceInterface.RawPrinter).FirstOrDefault();
            return await PrintInvoiceToPdf(data, p?.Id ?? string.Empty, ParametersLoader.DefaultReports.DefaultInvoiceReport ?? string.Empty, false);
        }
    }

    /// <summary>
    /// Company info is loaded and the summary is calculated before the report is built, so the
    /// report receives complete data. The mapped inventory list becomes the report's item rows.
    /// </summary>
    public async Task<InventoryReport> PrintInventoryReportToPdf(List<InventoryWeightDto> inventories)
    {

        ReportInventoryData data = new ReportInventoryData { ReportType = (int)ReportType.Inventory, IssueDateTime = DateTime.Now };
        await this.LoadCompanyInfo(data);
        ReportDataList<ReportInventoryItem> items = Mapper.Map<List<InventoryWeightDto>, ReportDataList<ReportInventoryItem>>(inventories);

        data.Items = items;
        data.CalculateSummary();

        // The layout is fixed: a 75-character line on A4 landscape paper, with the summary shown.
        // The country is always Slovenia.
        var report = new InventoryReport(PosReportProvider, LocalizerFactory, miteRen.Common.Enumerations.Country.Slovenia, new miteRen.Device.Common.Reporting.ReportModel(true)
        {
            PaperType = PaperType.A4Landscape,
            ReportName = "InventoryReport",
            ReportLineCharCount = 75,
            ReportPageHeightInMM = 267,
            ReportWidthInMM = 180,
            MarginTopInMM = 20,
            ShowSummary = true,
            ItemLines = new List<miteRen.Device.Common.Utilities.SegmentedLine>(1)
            {
                new miteRen.Device.Common.Utilities.SegmentedLine(75, 0)
                {
                    // Each column is placed by BeginIndex and Length. Šifra takes 0–14, Naziv
                    // 16–30, Količina 31–40, Enota 41–52, net weight 55–64 and gross weight 65–74,
                    // so the last column ends exactly at the 75-character width. Only the quantity
                    // and weight columns bind to data fields. The weight captions show the
                    // configured unit, or nothing when no unit is set.
                    Cols = new List<miteRen.Device.Common.Utilities.PrintColumn>(6)
                    {
                             new PrintColumn()
                            {
                                Expression = "#901#", Settings = new PrintColumnSettings() { Caption = "Šifra", BeginIndex= 0, Length= 15, isExpression = true },
                            },
                             new PrintColumn()
                            {
                                Expression = "#902#", Settings = new PrintColumnSettings() { Caption = "Naziv", BeginIndex= 16, Length= 15, isExpression = true },
                            },
                            new PrintColumn()
                            {
                                Expression = "#903#", Settings = new PrintColumnSettings() { Caption = "Količina", BeginIndex= 31, Length= 10, isExpression = true },
                                ColumnBind = "Amount"
                            },
                            new PrintColumn()
                            {
                                Expression = "#906#", Settings = new PrintColumnSettings() { Caption = "Enota", BeginIndex= 41, Length= 12, isExpression = true },
                            },
                            new PrintColumn()
                            {
                                Expression = "#904#", Settings = new PrintColumnSettings() { Caption = $"Teža neto ({ParametersLoader.CommonParameters?.WeightUnit ?? string.Empty})", BeginIndex= 55, Length= 10, isExpression = true },
                                ColumnBind = "NetWeight"
                            },
                            new PrintColumn()
                            {
                                Expression = "#905#", Settings = new PrintColumnSettings() { Caption = $"Teža bruto ({ParametersLoader.CommonParameters?.WeightUnit ?? string.Empty})", BeginIndex= 65, Length= 10, isExpression = true },
                                ColumnBind = "GrossWeight"
                            }
                    }
                }
            }
        }, data);

        // The document is created before it is returned, so the caller receives a report that is
        // already rendered.
        await report.CreateDocumentAsync();
        return report;
    }
}
