#nullable enable
using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Domain.Client.Enums;
using miteRen.Core.Domain.Client.Exceptions;
using MediatR;
using miteRen.CodeTableMigrations;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Register;
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Infrastructure.Client.Services;

public partial class RegisterService(
    IPosDbContextFactory contextFactory,
    IMapper mapper,
    IPosAppContext appContext,
    ICodeTableDbContextFactory codeTableDbContextFactory,
    IMediator mediator,
    IPosParameterService posParameterService,
    ICompanyInfoProvider companyInfoProvider,
    IPosReportProvider posReportProvider,
    ClientLocalizer loc,
    IZenmerexStringLocalizerFactory localizerFactory,
    ICommonParametersLoader parametersLoader,
    ICodeTableCacheService codeTableCacheService) : IRegisterService
{
    private readonly IPosDbContextFactory ContextFactory = contextFactory;
    private readonly ICodeTableDbContextFactory CodeTableDbContextFactory = codeTableDbContextFactory;
    private readonly IMapper Mapper = mapper;
    private readonly IMediator Mediator = mediator;
    private readonly IPosParameterService PosParameterService = posParameterService;
    private readonly ICompanyInfoProvider CompanyInfoProvider = companyInfoProvider;
    private readonly IPosReportProvider PosReportProvider = posReportProvider;
    private readonly ClientLocalizer Loc = loc;
    private readonly IZenmerexStringLocalizerFactory LocalizerFactory = localizerFactory;
    private readonly ICommonParametersLoader ParametersLoader = parametersLoader;
    private readonly ICodeTableCacheService CodeTableCacheService = codeTableCacheService;
    public IPosAppContext AppContext { get; } = appContext;
#if REPEAT_BUILT_FROM_RegisterService // other version, written against another model: the build takes GetRegisterReportData below
    public async Task<RegisterReportDataListDto> GetRegisterReportData(
        GetRegisterReportDataQuery query,
        CancellationToken cancellationToken = default)
    {
        using var posDb = ContextFactory.CreateContext();
        var fromDate = query.Filter?.From ?? DateTime.MinValue;
        var toDate = query.Filter?.To ?? DateTime.MaxValue;
        var receiptFrom = query.Filter.InvoiceFrom;
        var receiptTo = query.Filter.InvoiceTo;
        // The range is widened to whole days: From is cut to midnight, and To becomes the last
        // tick of its day. A To of 14:30 therefore still includes invoices issued at 23:59 that
        // day.
        fromDate = fromDate.Date;
        toDate = toDate.Date == DateTime.MaxValue.Date ? DateTime.MaxValue : toDate.Date.AddDays(1).AddTicks(-1);

        // These are the ids of invoices issued inside the widened date range. Later filters test
        // membership against this in-memory list.
        var invoicesIdsInRange = await posDb
            .WhereIssueDateOver(posDb.Invoices, fromDate, toDate, toExclusive: false)
            .Select(e => e.DocumentId)
            .ToListAsync();

        // The first invoice, in WhereIssueDateOver order, whose id is in the date range anchors
        // the cross join below. When none matches, initialInvoice is null and the join matches
        // only rows whose DocumentId equals null.
        var initialInvoice = posDb.WhereIssueDateOver(posDb.Invoices, null, null, toExclusive: false)
            .FirstOrDefault(e => invoicesIdsInRange.Any(e.Id.Equals))?.DocumentId;

        var invoicesQueryLinq = from initInv in posDb.Invoices.Where(e =>
                                    e.DocumentId.Equals(initialInvoice))
                                from inv in posDb.Invoices.Where(e =>
                                    e.Type == Core.Domain.Client.Entities.Document.DocumentType.Invoice.ToDbStringValue() &&
                                    e.Status != DocumentStatus.Draft)
                                select new
                                {
                                    inv.DocumentId,
                                    inv.InternalInvoiceNumber,
                                    inv.Year,
                                    inv.ReferentDocumentNumber
                                };

        // The invoice-number bounds, the referent-number filter and the date-range membership are
        // applied only when at least one receipt bound is given.
        if (receiptTo is not null || receiptFrom is not null)
        {
            invoicesQueryLinq = invoicesQueryLinq.Where(e =>
                    ((receiptTo != null && e.InternalInvoiceNumber <= receiptTo.Value)
                    || receiptTo is null)
                    && ((receiptFrom != null && e.InternalInvoiceNumber >= receiptFrom.Value)
                    || receiptFrom is null)
                    && (query.IdsFilterList.Count == 0
                        || query.IdsFilterList.Contains(e.ReferentDocumentNumber))
                    && invoicesIdsInRange.Any(a => a.Id.Equals(e.DocumentId)));
        }

        // Invoices are ordered by year, then by internal number. FirstInvoice and LastInvoice
        // below depend on this order.
        var invoices = Mapper.Map<List<InvoiceDto>>(
            await Core.Application.Client.Services.InvoiceExtensions.IncludeBaseDocumentAsync(
                posDb.Invoices.Where(e => invoicesQueryLinq.Any(a => e.Id.Equals(a.DocumentId)))
                    .OrderBy(e => e.Year)
                    .ThenBy(e => e.InternalInvoiceNumber),
                ContextFactory,
                mapper: Mapper,
                posParameterService: PosParameterService,
                codeTableCacheService: CodeTableCacheService));

        // This picks up invoices that share a non-empty referent document number with any invoice
        // issued in the date range. Invoices with an empty referent number never match.
        var advances = Mapper.Map<List<InvoiceDto>>(
            await Core.Application.Client.Services.InvoiceExtensions
                .IncludeBaseDocumentAsync(posDb.Invoices.Where(e =>
                        e.Type == Core.Domain.Client.Entities.Document.DocumentType.Invoice.ToDbStringValue()
                        &&
                        posDb.WhereIssueDateOver(posDb.Invoices, fromDate, toDate).Any(a => !string.IsNullOrEmpty(a.ReferentDocumentNumber) && e.ReferentDocumentNumber == a.ReferentDocumentNumber))
                    , ContextFactory,
                    mapper: Mapper,
                    posParameterService: PosParameterService,
                    codeTableCacheService: CodeTableCacheService));
        
        var invoicesData = new List<RegisterReportDataInvoiceDto>();
        var outputDeposit = new List<RegisterReportDataInvoiceDto>();

        // Per-invoice VAT summaries are built only when the appendix is printed. Summary,
        // VATSummary, PaymentSummary and TurnoverSummary are all derived from invoicesData, so
        // they stay empty otherwise.
        if (query.Printouts.PrintAppendix)
        {
            foreach (var invoice in invoices)
            {
                var registerInvoice = new RegisterReportDataInvoiceDto();
                ProcessInvoiceVATSummary(invoice, registerInvoice);
                registerInvoice.Sales = invoice;
                invoicesData.Add(registerInvoice);
            }
        }
        
        var registerData = new RegisterReportDataListDto();

        // With no invoices found, the report shows the requested receipt bounds instead, which may
        // be null.
        if (invoices.Count > 0)
        {
            registerData.FirstInvoice = invoices.FirstOrDefault()!.InternalInvoiceNumber;
            registerData.LastInvoice = invoices.LastOrDefault()!.InternalInvoiceNumber;
        }
        else
        {
            registerData.FirstInvoice = receiptFrom;
            registerData.LastInvoice = receiptTo;
        }

        if (query.Printouts.PrintExport)
            await using (var codeTableDb = CodeTableDbContextFactory.CreateContext())
            {
                // This yields the code-table entries whose code equals a payment method's export
                // code. Distinct keeps one entry per code even when several methods share it.
                var exportCodes = posDb.PaymentMethodTypes.Select(a => a.ExportCode).ToList();
                var paymentCodes = from c in codeTableDb.CrmCodes
                                       .Where(c => c.CodeTypeId == "6331" && exportCodes.Contains(c.Code))
                                   select c;
                registerData.PaymentMethodTypes = paymentCodes.Distinct().Select(PosMapper.MapToCrmCodeDto).ToList();
            }
        
        foreach (var invoice in invoices)
        {
            switch (invoice.Type)
            {
                case Core.Domain.Client.Entities.Document.DocumentType.Invoice:
                    // Only Invoice and Deposit types are handled. Any other type adds nothing to
                    // the report.
                    ProcessAdvances(invoice, registerData);
                    break;
                case Core.Domain.Client.Entities.Document.DocumentType.Deposit:
                    // A deposit yields one row per payment. When the customer name is empty, the
                    // row shows the customer id.
                    foreach (var payment in invoice.Payments)
                    {
                        registerData.DepositSummary.Add(new RegisterReportDataDepositSummary
                        {
                            CustomerId = invoice.CustomerId,
                            Customer = string.IsNullOrEmpty(invoice.CustomerName)
                                ? invoice.CustomerId.ToString()
                                : invoice.CustomerName,
                            InternalNumber = invoice.InternalInvoiceNumber,
                            Year = invoice.Year,
                            IssueDate = invoice.IssueDateTime,
                            Recieved = payment.Amount,
                            PaymentType = payment.Name
                        });
                    }

                    outputDeposit.Add(new RegisterReportDataInvoiceDto()
                    {
                        Sales = invoice,
                        ZKI = invoice.ZKI
                    });
                    break;
                default:
                    break;
            }
        }
        AppContext.ClearTrack();
        registerData.Summary = invoicesData;
        if(query.Filter.Merchant is not null && query.Filter.Merchant.AcquirerId is not null)
            registerData.AcquirerId = query.Filter.Merchant.AcquirerId.ToString();
        registerData.Merchant = query.Filter.Merchant?.Name;
        registerData.MerchantCode = query.Filter.Merchant?.AcquirerId;
        // Turnover is grouped by activity code. Within each group, SALE item values are summed as
        // serviced and REFUND item values as canceled. Items of any other type count in neither.
        registerData.TurnoverSummary = invoicesData
            .SelectMany(m => m.Sales.Items)
            .GroupBy(p => p.ActivityCode)
            .Select (group => new RegisterReportTurnoverSummary()
        {
            Date = group.First().IssueDateTime,
            ActivityCode = group.First().ActivityCode,
            ServicedAmount = group
                .Where(g => g.Type == PosConstants.DocumentItemType.SALE && g.ActivityCode == group.First().ActivityCode)
                .Sum(i => i.Value),
            CanceledAmount = group
                .Where(g => g.Type == PosConstants.DocumentItemType.REFUND && g.ActivityCode == group.First().ActivityCode)
                .Sum(i => i.Value)
        });
        registerData.ActivityCode = query.Filter.ActivityCode;
        registerData.MccCode = query.Filter.MccCode;
        registerData.IsReceipt = query.Filter.IsReceipt;
        registerData.ReceiptType = query.Filter.ReceiptType;
        // invoicesData holds one entry per VAT rate per invoice. Counting the grouped entries
        // therefore gives the number of invoices carrying each rate.
        registerData.VATSummary = SummarizeVat(registerData.Summary.SelectMany(m => m.VATSummary).ToList());
        registerData.AdvanceSummary.AdvanceVATSummary = SummarizeVat(registerData.AdvanceSummary.AdvanceVATSummary);
        // Only cash payments enter the payment summary. The invoice's change is subtracted from
        // each cash amount, so 50.00 paid on a 42.50 bill with 7.50 returned counts as 42.50.
        registerData.PaymentSummary = SummarizePayments(registerData.Summary.SelectMany(m => m.Sales.Payments.Where(p => p.Type.ToUpperInvariant() == PosConstants.PaymentMethodTypeConstants.CASH).Select(p => new RegisterReportDataPaymentSummary(){
            Amount = p.Type.ToUpperInvariant() == PosConstants.PaymentMethodTypeConstants.CASH ? p.Amount - m.Sales.ReturnAmount : p.Amount,
            DateString = m.Sales.IssueDateTime!.Value.Date.ToString("dd.MM.yyyy"),
            PaymentID = p.PaymentMethodId,
            PaymentName = p.Name
        })).ToList());
        return registerData;
    }
    /// <summary>
    /// Only items of type "V" count as advances. A positive value is recorded as an advance
    /// received. A zero or negative value is recorded as an advance used and also feeds the advance
    /// VAT summary.
    /// </summary>
    private void ProcessAdvances(InvoiceDto invoice, RegisterReportDataListDto registerData)
    {
        foreach (var item in invoice.Items.Where(w => w.Type == "V"))
        {
            if (item.Value > 0)
            {
                registerData.AdvanceSummary.RecievedAdvances.Add(new RegisterReportAdvanceSummaryData
                {
                    ItemCode = item.ItemCode,
                    ItemName = item.Name,
                    InternalNumber = invoice.InternalInvoiceNumber,
                    Year = invoice.Year,
                    CustomerId = invoice.CustomerId,
                    CustomerName = invoice.CustomerName,
                    Date = invoice.IssueDateTime,
                    Recieved = item.Value,
                    VAT = item.VATAmount,
                    VATRate = item.VATRate
                });
            }
            else
            {
                // For a used advance, the number and year come from the referenced advance, not
                // from the invoice consuming it.
                registerData.AdvanceSummary.UsedAdvances.Add(new RegisterReportAdvanceSummaryData
                {
                    ItemCode = item.ItemCode,
                    ItemName = item.Name,
                    InternalNumber = item.AdvanceNumber,
                    Year = item.AdvanceYear,
                    CustomerId = invoice.CustomerId,
                    CustomerName = invoice.CustomerName,
                    Date = invoice.IssueDateTime,
                    Used = Math.Abs(item.Value ?? 0),
                    VAT = Math.Abs(item.VATAmount ?? 0),
                    VATRate = item.VATRate
                });
                registerData.AdvanceSummary.AdvanceVATSummary.Add(new RegisterReportDataVATSummary
                {
                    VATRateID = item.VATRateId,
                    Rate = item.VATRate,
                    ValueWithoutVAT = Math.Abs(item.ValueWithoutVAT ?? 0),
                    ValueWithVAT = Math.Abs(item.Value ?? 0),
                    VAT = Math.Abs(item.Value ?? 0) - Math.Abs(item.ValueWithoutVAT ?? 0)
                });
            }
        }
    }
    /// <summary>
    /// This merges advance VAT rows into one per VAT rate id and counts the rows merged into each.
    /// </summary>
    private static void ProcessAdvanceSummary(RegisterReportDataListDto registerData)
    {
        registerData.AdvanceSummary.AdvanceVATSummary = registerData.AdvanceSummary.AdvanceVATSummary.ToList()
                .GroupBy(g => g.VATRateID)
                .Select(s => new RegisterReportDataVATSummary
                {
                    VATRateID = s.Key,
                    Rate = s.First().Rate,
                    ValueWithoutVAT = s.Sum(sum => sum.ValueWithoutVAT),
                    ValueWithVAT = s.Sum(sum => sum.ValueWithVAT),
                    VAT = s.Sum(sum => sum.VAT),
                    NumberOfInvoices = s.Count()
                })
                .ToList();
    }
    /// <summary>
    /// This builds the invoice's VAT lines, one per VAT rate id, sorted by rate ascending. An
    /// invoice without items leaves registerInvoice untouched.
    /// </summary>
    private static void ProcessInvoiceVATSummary(InvoiceDto invoice, RegisterReportInvoiceDto registerInvoice)
    {
        var vatSummaryList = new List<RegisterReportDataVATSummary>();
        if (!invoice.Items.Any()) return;
        foreach (var item in invoice.Items)
        {
            // A missing or zero base value is filled in as unit net value times quantity. This
            // writes to the item of the invoice itself.
            if ((item.BaseValueWithoutVAT ?? 0.0M) == 0.0M)
            {
                item.BaseValueWithoutVAT = item.ValueWithoutVAT * item.Quantity;
            }
            // The list holds at most one entry per rate id because new entries are added only when
            // no match exists. SingleOrDefault therefore cannot see duplicates here.
            var existingVatSummary = vatSummaryList.SingleOrDefault(x => x.VATRateID == item.VATRateId);
            if (existingVatSummary == null)
            {
                existingVatSummary = new RegisterReportDataVATSummary
                {
                    DateString = invoice.IssueDateTime.GetValueOrDefault().Date.ToString("dd.MM.yyyy"),
                    Rate = item.VATRate,
                    VATRateID = item.VATRateId,
                    ValueWithVAT = 00.0M,
                    ValueWithoutVAT = 00.0M,
                    VAT = 00.0M,
                };
                vatSummaryList.Add(existingVatSummary);
            }

            existingVatSummary.ValueWithoutVAT = existingVatSummary.ValueWithoutVAT + item.VATBase;
            existingVatSummary.VAT = existingVatSummary.VAT + item.VATAmount;
        }

        // The loop runs over a sorted copy, which lets the original list be emptied while
        // iterating. Gross is computed only after all items are accumulated, as net plus VAT.
        foreach (var vatSummary in vatSummaryList.OrderBy(o => o.Rate).ToList())
        {
            vatSummaryList.Remove(vatSummary);
            vatSummary.ValueWithVAT = vatSummary.ValueWithoutVAT + vatSummary.VAT;
            registerInvoice.VATSummary.Add(vatSummary);
        }
    }
#endif
    /// <summary>
    /// The closing report of the current model: the completed invoices issued in the period, per
    /// cashier (or all together when GroupCashiers is set) and per day, with the VAT and payment
    /// summaries of each day and of the whole part.
    /// </summary>
    public async Task<RegisterReportDataListDto> GetRegisterReportData(GetRegisterReportDataQuery query, CancellationToken cancellationToken = default)
    {
        await using var posDb = await ContextFactory.CreateDbContextAsync(cancellationToken);
        var fromDate = (query.Filter.DateFrom ?? DateTime.MinValue).Date;
        var toDate = (query.Filter.DateTo ?? DateTime.MaxValue.AddDays(-1)).Date.AddDays(1).AddTicks(-1);
        var invoices = await posDb.Invoices.Include(i => i.InvoiceItems).Include(i => i.InvoicePayments)
            .Where(e => e.IssueDateTime >= fromDate && e.IssueDateTime <= toDate && e.DocumentStatus != miteRen.Common.Enumerations.DocumentStatus.Draft
                && (string.IsNullOrEmpty(query.Filter.CashierId) || e.CashierId == query.Filter.CashierId))
            .OrderBy(e => e.IssueDateTime).ToListAsync(cancellationToken);
        var paymentNames = await posDb.PaymentCards.ToDictionaryAsync(p => p.Id, p => p.Name, cancellationToken);
        var cashierNames = await posDb.Cashiers.ToDictionaryAsync(c => c.Id, c => c.Name, cancellationToken);

        var registerData = new RegisterReportDataListDto { ShowAllInvoices = query.Filter.ShowAllInvoices };
        foreach (var cashierInvoices in invoices.GroupBy(g => query.Filter.GroupCashiers ? string.Empty : g.CashierId))
        {
            var fiscal = new RegisterReportDataDto { DateFrom = query.Filter.DateFrom, DateTo = query.Filter.DateTo, CashierId = cashierInvoices.Key, Cashier = cashierNames.GetValueOrDefault(cashierInvoices.Key) ?? cashierInvoices.Key };
            foreach (var day in cashierInvoices.GroupBy(g => g.IssueDateTime!.Value.Date))
            {
                var dayData = new RegisterReportDayDataDto { DateString = day.Key.ToString("dd.MM.yyyy") };
                var vat = new List<RegisterReportDataVATSummary>();
                foreach (var invoice in day)
                {
                    var invoiceVat = invoice.InvoiceItems.GroupBy(i => i.VATRateId).Select(s => new RegisterReportDataVATSummary
                    {
                        DateString = dayData.DateString,
                        VATRateID = s.Key,
                        Rate = s.First().VATRate,
                        ValueWithoutVAT = s.Sum(i => i.VATBase),
                        VAT = s.Sum(i => i.VATAmount),
                        ValueWithVAT = s.Sum(i => i.VATBase + i.VATAmount)
                    }).ToList();
                    vat.AddRange(invoiceVat);
                    dayData.Invoices.Add(new RegisterReportInvoiceDto
                    {
                        FURSNumber = invoice.ToString(),
                        DateString = dayData.DateString,
                        TimeString = invoice.IssueDateTime!.Value.ToString("HH:mm"),
                        ValueWithoutVAT = invoiceVat.Sum(s => s.ValueWithoutVAT),
                        VAT = invoiceVat.Sum(s => s.VAT),
                        ValueWithVAT = invoiceVat.Sum(s => s.ValueWithVAT)
                    });
                }
                dayData.VATSummary = SummarizeVat(vat);
                dayData.PaymentSummary = SummarizePayments(day.SelectMany(i => i.InvoicePayments).Select(p => new RegisterReportDataPaymentSummary
                {
                    DateString = dayData.DateString,
                    PaymentID = p.PaymentMethod,
                    PaymentName = paymentNames.GetValueOrDefault(p.PaymentMethod) ?? p.PaymentMethod,
                    Amount = p.Amount
                }).ToList());
                fiscal.DayData.Add(dayData);
            }
            fiscal.VATSummary = SummarizeVat(fiscal.DayData.SelectMany(d => d.VATSummary).ToList(), true);
            fiscal.PaymentSummary = SummarizePayments(fiscal.DayData.SelectMany(d => d.PaymentSummary).ToList());
            registerData.ReportList.Add(fiscal);
        }
        return registerData;
    }
    /// <summary>
    /// This groups entries by VAT rate id. NumberOfInvoices counts the entries in each group, or,
    /// with finalSummary, sums their existing counts so that totals can be re-summarized.
    /// </summary>
    private static List<RegisterReportDataVATSummary> SummarizeVat(List<RegisterReportDataVATSummary> vatSummary, bool finalSummary = false)
    {
        // Empty input returns a new empty list.
        if (!vatSummary.Any()) return [];
        return vatSummary.GroupBy(g => g.VATRateID)
            .Select(s => new RegisterReportDataVATSummary
            {
                DateString = s.First().DateString,
                VATRateID = s.Key,
                Rate = s.First().Rate,
                RateString = $"{s.First().Rate}%",
                ValueWithoutVAT = s.Sum(o => o.ValueWithoutVAT),
                ValueWithVAT = s.Sum(o => o.ValueWithVAT),
                VAT = s.Sum(o => o.VAT),
                NumberOfInvoices = !finalSummary ? s.Count() : s.Sum(o => o.NumberOfInvoices),
            })
        .ToList();
    }
    private static List<RegisterReportDataPaymentSummary> SummarizePayments(List<RegisterReportDataPaymentSummary> paymentSummary)
    {
        if (!paymentSummary.Any()) return [];
        // Null amounts count as 0 in the total.
        var totalPayment = paymentSummary.Sum(s => s.Amount ?? 0.00M);
        var paymentSummaryList = paymentSummary.GroupBy(g => g.PaymentID)
            .Select(s => new RegisterReportDataPaymentSummary
            {
                DateString = s.First().DateString,
                PaymentID = s.Key,
                PaymentName = s.First().PaymentName,
                Amount = s.Sum(o => o.Amount),
                PercentOfTotal = totalPayment > 0 ? Math.Round(s.Sum(o => o.Amount ?? 0.00M) / totalPayment * 100, 2) : 0
            })
        .ToList();
        
        // Rounding can leave the shares short of or over 100. The last group absorbs the
        // difference. For example, three equal payments give 33.33 each, and the last becomes
        // 33.34. When the total is zero, the last group is set to 100.
        if(paymentSummaryList.Sum(s => s.PercentOfTotal ?? 0.00M) != 100.0M)
        {
            var lastItem = paymentSummaryList.Last();
            paymentSummaryList.Remove(lastItem);
            lastItem.PercentOfTotal = 100.0M - paymentSummaryList.Sum(s => s.PercentOfTotal ?? 0.00M);
            paymentSummaryList.Add(lastItem);
        }

        return paymentSummaryList.ToList();
    }
#if REPEAT_BUILT_FROM_RegisterService_CashFlowData // repeat: the build takes this member from RegisterService.CashFlowData.cs
    /// <summary>
    /// Invoices are loaded by the given ids. Only those with a ZKI are returned, each marked as
    /// fiscalized, with empty VAT and payment summaries.
    /// </summary>
    public async Task<List<RegisterInvoiceDto>> GetRegisterInvoiceData(GetRegisterCashFlowDataQuery query, CancellationToken cancellationToken = default)
    {
        using var posDb = ContextFactory.CreateContext();
        var invoices = Mapper.Map<List<InvoiceDto>>(
            await Core.Application.Client.Services.InvoiceExtensions.IncludeBaseDocumentAsync(
                posDb.Invoices.Where(e=>query.Ids.Contains(e.Id)),
                ContextFactory,
                mapper: Mapper,
                posParameterService: PosParameterService,
                codeTableCacheService: CodeTableCacheService));
        AppContext.ClearTrack();
        // Every returned row carries the same fiscal printer id taken from the filter, which may
        // be null.
        var fiscalPrinterId = query.Filter?.FiscalPrinterId;
        var registerInvoiceData = new List<RegisterInvoiceDto>();
        foreach (var invoice in invoices)
        {
            if (invoice.ZKI is not null)
            {
                registerInvoiceData.Add(new RegisterInvoiceDto
                {
                    C_Cashier_Id = invoice.C_Cashier_Id,
                    CashierCode = invoice.CashierCode,
                    CashierName = invoice.CashierName,
                    ZKI = invoice.ZKI!,
                    InternalInvoiceNumber = invoice.InternalInvoiceNumber,
                    Year = invoice.Year,
                    S_Store_Id = invoice.S_Store_Id,
                    CustomerId = invoice.CustomerId,
                    ActivityCode = invoice.ActivityCode,
                    IssueDateTime = invoice.IssueDateTime,
                    PaidAmount = invoice.PaidAmount,
                    ReturnAmount = invoice.ReturnAmount,
                    FiscalPrinterId = fiscalPrinterId,
                    ShiftId = invoice.ShiftCashierId,
                    IsFiscalized = true,
                    VATSummary = [],
                    PaymentSummary = [],
                    Type = invoice.Type,
                    ReferentDocumentNumber = invoice.ReferentDocumentNumber,
                });
            }
        }
        return registerInvoiceData;
    }
#endif
}
