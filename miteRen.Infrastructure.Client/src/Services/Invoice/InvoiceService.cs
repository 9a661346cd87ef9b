/*
 * Keeps the register's invoices in the local database and moves them through their life: drafts
 * are stored and edited line by line, Finish turns a draft into a numbered, issued invoice with
 * totals and payments, and later changes to issued invoices are recorded and flagged with a
 * synchronization status. Every public method opens its own short-lived database context from the
 * factory and saves before it returns, so no tracked state is shared between calls. The static
 * query helpers compose the filters for device, draft or issued, and fiscal state. ToDto sorts the
 * lines and adds the VAT recapitulation to every invoice it returns. SynchronizeInvoices reads the
 * status that each change left, sends the matching command through the mediator and then marks the
 * invoice synchronized.
 */
using System.Runtime.CompilerServices;
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using GetMissingFiscalizationInvoicesQuery = miteRen.Core.Application.Client.Features.RPC.Invoices.Queries.GetMissingFiscalizationInvoicesQuery;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities.Invoice;
using miteRen.Infrastructure.Client.Persistence.App;
using InvoiceEntity = miteRen.Core.Domain.Client.Entities.Invoice.Invoice;
using RemoteInvoicesQuery = miteRen.Core.Application.Client.Features.RPC.Invoices.Queries.GetInvoicesQuery;
using SearchInvoicesQuery = miteRen.Core.Application.Client.Features.RPC.Invoices.Queries.SearchInvoicesQuery;

namespace miteRen.Infrastructure.Client.Services.Invoice;

/// <summary>
/// Invoices in the local database: drafts and their items, finishing with payments and totals,
/// changes to issued invoices, fiscal data, terminal logs and the push to the back end.
/// </summary>
public class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Each method creates and disposes its own context from this factory, so entities loaded in
    /// one call are never tracked in another.
    /// </summary>
    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }
    /// <summary>
    /// Used only by Recalculate, when an invoice is finished with recalculation or technically
    /// corrected.
    /// </summary>
    public IDocumentCalculationService<InvoiceItemDto> CalculationService { get; }
    /// <summary>
    /// Carries the loyalty and back-end commands; the sync methods read the Data stream of each
    /// result it returns.
    /// </summary>
    public IMediator Mediator { get; }

    public InvoiceService(
        IPosDbContextFactory dbFactory,
        IMapper mapper,
        IDocumentCalculationService<InvoiceItemDto> calculationService,
        IMediator mediator)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
        CalculationService = calculationService;
        Mediator = mediator;
    }

    #region Reading

    /// <summary>
    /// The invoice with its lines (components below their compound line), payments, changes,
    /// print copies and terminal logs.
    /// </summary>
    private static IQueryable<InvoiceEntity> WithDetails(PosDbContext dbContext) => dbContext.Invoices
        .Include(i => i.InvoiceItems).ThenInclude(i => i.ComponentItems)
        .Include(i => i.InvoicePayments)
        .Include(i => i.InvoicePaymentChanges)
        .Include(i => i.InvoicePrintCopies)
        .Include(i => i.InvoiceBankartPosTerminalLogs)
        .Include(i => i.InvoiceSIXPaymentsPosTerminalLogs)
        .Include(i => i.InvoiceLannezoPosTerminalLogs)
        .Include(i => i.InvoiceMonriPosTerminalLogs)
        .AsSplitQuery();

    /// <summary>
    /// An empty premise or device in a query matches every invoice.
    /// </summary>
    private static IQueryable<InvoiceEntity> OfDevice(IQueryable<InvoiceEntity> invoices, string? premiseId, string? deviceId) => invoices
        .Where(i => string.IsNullOrEmpty(premiseId) || i.BusinessPremiseId == premiseId)
        .Where(i => string.IsNullOrEmpty(deviceId) || i.ElectronicDeviceId == deviceId);

    /// <summary>
    /// Issued and Drafts are exact complements: a null status counts as a draft, so every invoice
    /// falls in exactly one of the two sets.
    /// </summary>
    private static IQueryable<InvoiceEntity> Issued(IQueryable<InvoiceEntity> invoices) =>
        invoices.Where(i => i.DocumentStatus != null && i.DocumentStatus != DocumentStatus.Draft);

    private static IQueryable<InvoiceEntity> Drafts(IQueryable<InvoiceEntity> invoices) =>
        invoices.Where(i => i.DocumentStatus == null || i.DocumentStatus == DocumentStatus.Draft);

    /// <summary>
    /// Null and an empty string both count as a missing EOR, so an issued invoice that stored "" is
    /// still listed as unfiscalized.
    /// </summary>
    private static IQueryable<InvoiceEntity> Unfiscalized(IQueryable<InvoiceEntity> invoices) =>
        Issued(invoices).Where(i => i.EOR == null || i.EOR == "");

    /// <summary>
    /// The lines are put in ConsecutiveNr order whatever order the loaded collection had, and the
    /// taxes are then built from those mapped lines.
    /// </summary>
    private InvoiceDto ToDto(InvoiceEntity entity)
    {
        // Components are stored below their compound line and not on the invoice, so the top-level
        // Items hold only the invoice's own lines.
        var dto = Mapper.Map<InvoiceDto>(entity);
        dto.Items = dto.Items.OrderBy(i => i.ConsecutiveNr).ToList();
        dto.Taxes = GetTaxes(dto.Items);
        return dto;
    }

    /// <summary>
    /// The list is built at once, so enumerating the result again does not map the entities a
    /// second time.
    /// </summary>
    private List<InvoiceDto> ToDtos(IEnumerable<InvoiceEntity> entities) => entities.Select(ToDto).ToList();

    /// <summary>
    /// VAT recapitulation: one row per VAT rate over the invoice's lines.
    /// </summary>
    private static List<InvoiceTaxDto> GetTaxes(List<InvoiceItemDto> items) => items
        .GroupBy(i => new { i.VATRateId, i.VATRate })
        .OrderBy(g => g.Key.VATRate)
        .Select(g => new InvoiceTaxDto
        {
            RateId = g.Key.VATRateId,
            Rate = g.Key.VATRate,
            Base = g.Sum(i => i.VATBase ?? 0),
            VATAmount = g.Sum(i => i.VATAmount ?? 0),
            Amount = g.Sum(i => i.Value ?? 0),
        })
        .ToList();

    /// <summary>
    /// Loads the invoice's own columns without any related rows. A missing id throws, so callers of
    /// UpdateAsync get an exception rather than false.
    /// </summary>
    private static async Task<InvoiceEntity> FindAsync(PosDbContext dbContext, string id, CancellationToken cancellationToken) =>
        await dbContext.Invoices.FirstOrDefaultAsync(i => i.Id == id, cancellationToken)
        ?? throw new InvalidOperationException($"Invoice {id} does not exist!");

    /// <summary>
    /// Loads one invoice, applies a change to it and saves.
    /// </summary>
    private async Task<bool> UpdateAsync(string id, Action<InvoiceEntity> change, CancellationToken cancellationToken = default)
    {
        // Each update uses a context of its own, so the change is saved even when the caller holds
        // other loaded entities.
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        var invoice = await FindAsync(dbContext, id, cancellationToken);
        change(invoice);
        await dbContext.SaveChangesAsync(cancellationToken);
        // True does not mean that a row changed: a save that writes nothing still returns true,
        // and a missing invoice throws instead.
        return true;
    }

    public async Task<InvoiceNumberDto?> GetInvoiceNumber(GetInvoiceNumberQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // For example, if the last issued number is 41, current is 41 and next is 42. With no
        // invoice in the year, they are 0 and 1.
        var current = await LastInvoiceNumber(dbContext, query.BusinessPremiseID, query.ElectronicDeviceID, query.Year, query.IncludeDraft, cancellationToken);

        return new InvoiceNumberDto
        {
            Year = query.Year,
            BusinessPremiseID = query.BusinessPremiseID,
            ElectronicDeviceID = query.ElectronicDeviceID,
            CurrentInvoiceNumber = current,
            NextInvoiceNumber = current + 1,
        };
    }

    /// <summary>
    /// The highest number used in the year on the premise and device, 0 when none is.
    /// </summary>
    private static async Task<int> LastInvoiceNumber(PosDbContext dbContext, string premiseId, string deviceId, int year, bool includeDraft, CancellationToken cancellationToken)
    {
        // Only invoices of the year that hold a number count; includeDraft decides whether drafts
        // that already hold a number count too.
        var invoices = OfDevice(dbContext.Invoices, premiseId, deviceId).Where(i => i.Year == year && i.InvoiceNumber != null);
        if (!includeDraft)
        {
            invoices = Issued(invoices);
        }
        // MaxAsync over a nullable number gives null when no row matches, and that null becomes 0.
        return await invoices.MaxAsync(i => i.InvoiceNumber, cancellationToken) ?? 0;
    }

    public async Task<int> GetNumberOfDraftInvoices(GetNumberOfDraftInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Uses the same filter as GetDraftInvoices, so the count agrees with the list that the
        // same query returns.
        return await DraftsOf(dbContext, query.BusinessPremiseID, query.ElectronicDeviceID, query.CurrentInvoiceId, query.Year, query.CashierId)
            .CountAsync(cancellationToken);
    }

    public async Task<List<InvoiceDto>> GetDraftInvoices(GetDraftInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Lines and their components are loaded so that ToDto can show the items. The newest draft
        // by issue time comes first.
        var drafts = await DraftsOf(dbContext, query.BusinessPremiseID, query.ElectronicDeviceID, query.CurrentInvoiceId, query.Year, query.CashierId)
            .Include(i => i.InvoiceItems).ThenInclude(i => i.ComponentItems)
            .OrderByDescending(i => i.IssueDateTime)
            .ToListAsync(cancellationToken);
        return ToDtos(drafts);
    }

    /// <summary>
    /// Drafts of the device other than the one being edited, of the year and cashier when given.
    /// </summary>
    private static IQueryable<InvoiceEntity> DraftsOf(PosDbContext dbContext, string premiseId, string deviceId, string? currentId, int? year, string? cashierId) =>
        Drafts(OfDevice(dbContext.Invoices, premiseId, deviceId))
            .Where(i => string.IsNullOrEmpty(currentId) || i.Id != currentId)
            .Where(i => year == null || i.Year == year)
            .Where(i => string.IsNullOrEmpty(cashierId) || i.CashierId == cashierId);

    /// <summary>
    /// Empty drafts have no lines, no customer and no name.
    /// </summary>
    public async Task<List<InvoiceDto>> GetEmptyDraftInvoices(GetEmptyDraftInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // No order is applied, so the drafts come back in whatever order the database returns
        // them.
        var drafts = await EmptyDrafts(Drafts(OfDevice(dbContext.Invoices, query.BusinessPremiseID, query.ElectronicDeviceID)))
            .ToListAsync(cancellationToken);
        return ToDtos(drafts);
    }

    /// <summary>
    /// A CustomerTempId of 0 means that no temporary customer is set; UpdateInvoiceLegalPerson
    /// writes 1 or 3 when one is chosen.
    /// </summary>
    private static IQueryable<InvoiceEntity> EmptyDrafts(IQueryable<InvoiceEntity> drafts) => drafts.Where(i =>
        !i.InvoiceItems.Any() &&
        i.CustomerTempId == 0 &&
        (i.CustomerId == null || i.CustomerId == "") &&
        (i.DraftName == null || i.DraftName == ""));

    private static IQueryable<InvoiceEntity> IssuedOf(PosDbContext dbContext, string premiseId, string deviceId, int? year, int? number, bool unfiscalized, bool unsynchronized)
    {
        // Year or number given as null or 0 means "any", so a default query lists every issued
        // invoice of the device.
        var invoices = Issued(OfDevice(WithDetails(dbContext), premiseId, deviceId))
            .Where(i => year == null || year == 0 || i.Year == year)
            .Where(i => number == null || number == 0 || i.InvoiceNumber == number);
        if (unfiscalized)
        {
            invoices = Unfiscalized(invoices);
        }
        // An issued invoice with a null status is not counted as unsynchronized; only a pending
        // status other than Synchronized is.
        if (unsynchronized)
        {
            invoices = invoices.Where(i => i.SynchronizationStatus != null && i.SynchronizationStatus != SynchronizationStatus.Synchronized);
        }
        // Newest year first and then the highest number, so Skip and Take page backwards from the
        // latest invoice.
        return invoices.OrderByDescending(i => i.Year).ThenByDescending(i => i.InvoiceNumber);
    }

    public async Task<List<InvoiceDto>> GetInvoices(GetInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Without Skip and Take the whole list is returned: Skip defaults to 0 and Take to
        // int.MaxValue.
        var invoices = IssuedOf(dbContext, query.BusinessPremiseID, query.ElectronicDeviceID, query.Year, query.InvoiceNumber, query.Unfiscalized, query.Unsynchronized)
            .Where(i => string.IsNullOrEmpty(query.CashierId) || i.CashierId == query.CashierId)
            .Skip(query.Skip ?? 0)
            .Take(query.Take ?? int.MaxValue);
        return ToDtos(await invoices.ToListAsync(cancellationToken));
    }

    /// <summary>
    /// The search text matches the customer's name or tax number, or the invoice number; a text
    /// "premise-device-number[-year]" (as the list shows it) matches that invoice, as the register's
    /// cashier search reads it.
    /// </summary>
    public async Task<InvoiceListModel> GetPagedInvoices(GetPagedInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        var invoices = IssuedOf(dbContext, query.BusinessPremiseID, query.ElectronicDeviceID, query.Year, query.InvoiceNumber, query.Unfiscalized, query.Unsynchronized);
        if (!string.IsNullOrWhiteSpace(query.SearchQuery))
        {
            var search = query.SearchQuery.Trim();
            // "A-B-17" matches premise A, device B and number 17 in any year. A text such as
            // "Smith-Jones" has two parts and falls to the text search.
            var parts = search.Split('-');
            // Three or four parts whose third part is not a number, such as a name with two
            // hyphens, also fall to the text search.
            if (parts.Length is 3 or 4 && int.TryParse(parts[2], out var number))
            {
                // A fourth part that is not a number leaves the year as null, so every year
                // matches instead of none.
                int? year = parts.Length == 4 && int.TryParse(parts[3], out var y) ? y : null;
                invoices = invoices.Where(i => i.BusinessPremiseId == parts[0] && i.ElectronicDeviceId == parts[1] && i.InvoiceNumber == number && (year == null || i.Year == year));
            }
            else
            {
                // The number comparison is exact on its text: "17" matches invoice 17 but not 170.
                invoices = invoices.Where(i => i.CustomerName.Contains(search) || i.CustomerVAT.Contains(search) || i.InvoiceNumber.ToString() == search);
            }
        }

        // The total is counted before paging so that the list can show every page; this takes a
        // second query over the same filter.
        var total = await invoices.CountAsync(cancellationToken);
        var page = await invoices.Skip(query.Skip ?? 0).Take(query.Take ?? int.MaxValue).ToListAsync(cancellationToken);
        return new InvoiceListModel { InvoicesEnumerable = ToDtos(page), Total = total };
    }

    public async Task<InvoiceDto> GetInvoice(GetInvoiceQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        var invoice = await WithDetails(dbContext).FirstOrDefaultAsync(i => i.Id == query.Id, cancellationToken);
        // Returns null despite the non-nullable signature, so callers must check the result.
        return invoice == null ? null! : ToDto(invoice);
    }

    /// <summary>
    /// By id, else the newest draft (LastDraft) or an empty draft (EmptyDraft); null when none is.
    /// </summary>
    public async Task<InvoiceDto> GetDraftInvoice(GetDraftInvoiceQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Every branch searches drafts only, so the id of an issued invoice gives null. Id wins
        // over LastDraft, and LastDraft wins over EmptyDraft; with none of them set, the result is
        // null.
        var drafts = Drafts(WithDetails(dbContext));
        InvoiceEntity? draft = null;
        if (!string.IsNullOrEmpty(query.Id))
        {
            draft = await drafts.FirstOrDefaultAsync(i => i.Id == query.Id, cancellationToken);
        }
        else if (query.LastDraft)
        {
            draft = await drafts.OrderByDescending(i => i.IssueDateTime).FirstOrDefaultAsync(cancellationToken);
        }
        else if (query.EmptyDraft)
        {
            draft = await EmptyDrafts(drafts).OrderByDescending(i => i.IssueDateTime).FirstOrDefaultAsync(cancellationToken);
        }
        return draft == null ? null! : ToDto(draft);
    }

    public async Task<IEnumerable<InvoiceDto>> GetInvoiceWithTempId(GetTempInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The query's fields are not read: pending invoices of every premise and device are
        // returned, untracked, because they are only read.
        var invoices = await Issued(WithDetails(dbContext).AsNoTracking())
            .Where(i => i.SynchronizationStatus != null && i.SynchronizationStatus != SynchronizationStatus.Synchronized)
            .ToListAsync(cancellationToken);
        return ToDtos(invoices);
    }

    public async Task<Result<int>> GetNumberOfUnfiscalizedInvoices(GetNumberOfUnfiscalizedInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Counts without loading any related rows, unlike GetUnfiscalizedInvoices, which loads
        // full details.
        var count = await Unfiscalized(OfDevice(dbContext.Invoices, query.BusinessPremiseID, query.ElectronicDeviceID))
            .Where(i => string.IsNullOrEmpty(query.CashierId) || i.CashierId == query.CashierId)
            .CountAsync(cancellationToken);
        return Result<int>.Success(count);
    }

    public async Task<List<InvoiceDto>> GetUnfiscalizedInvoices(GetUnfiscalizedInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The oldest first, by year and then by number, so the invoices come out in numbering
        // order.
        var invoices = await Unfiscalized(OfDevice(WithDetails(dbContext), query.BusinessPremiseID, query.ElectronicDeviceID))
            .Where(i => string.IsNullOrEmpty(query.CashierId) || i.CashierId == query.CashierId)
            .OrderBy(i => i.Year).ThenBy(i => i.InvoiceNumber)
            .ToListAsync(cancellationToken);
        return ToDtos(invoices);
    }

    /// <summary>
    /// One new line per component that the code tables give the compound item (by its item code, as
    /// the delivery-note twin reads them), its quantity the compound line's times the component's.
    /// </summary>
    public async IAsyncEnumerable<InvoiceItemDto> GetComponentItems(GetInvoiceComponentItemsQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // A component row is matched by CompoundId against the line's item code, not the line id,
        // and joined to Items for the component's item data; its Amount is per one unit of the
        // compound.
        var components = await dbContext.ComponentItems.AsNoTracking()
            .Where(c => c.CompoundId == query.Item.ItemCode)
            .Join(dbContext.Items.AsNoTracking(), c => c.ComponentId, i => i.Id, (c, i) => new { c.Amount, Item = i })
            .ToListAsync(cancellationToken);
        foreach (var component in components)
        {
            // The item is mapped through ItemDto, so the new line is filled in the same way as a
            // line made from the item list.
            var line = Mapper.Map<InvoiceItemDto>(Mapper.Map<ItemDto>(component.Item));
            // For example, a compound line of quantity 2 with a component amount of 3 gives a
            // component line of quantity 6.
            line.Quantity = query.Item.Quantity * component.Amount;
            yield return line;
        }
    }

    /// <summary>
    /// Null when no invoice has been issued on the premise and device.
    /// </summary>
    public async Task<FURSNumberStatusDto?> GetLastFURSNumberStatus(GetFURSNumberStatusQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // "Last" means the highest year and then the highest number, not the latest issue time.
        var last = await Issued(OfDevice(dbContext.Invoices, query.BuisnessPremiseId, query.ElectronicDeviceId))
            .Where(i => i.InvoiceNumber != null)
            .OrderByDescending(i => i.Year).ThenByDescending(i => i.InvoiceNumber)
            .FirstOrDefaultAsync(cancellationToken);
        if (last == null)
        {
            return null;
        }
        return new FURSNumberStatusDto
        {
            LastInvoiceNumber = last.InvoiceNumber,
            LastInvoiceYear = last.Year,
            LastInvoiceDate = last.IssueDateTime,
        };
    }

    /// <summary>
    /// Issued invoices whose stored total differs from the sum of their lines.
    /// </summary>
    public async Task<List<InvoiceDto>> GetInvoicesWithIssues()
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        // Every issued invoice is loaded with its details and compared in memory. The lines summed
        // are top-level only: if the total is 10 and the lines are 4 and 5, the invoice is listed.
        var invoices = await Issued(WithDetails(dbContext).AsNoTracking()).ToListAsync();
        return ToDtos(invoices.Where(i => (i.TotalPayment ?? 0) != i.InvoiceItems.Sum(s => s.Value ?? 0)));
    }

    public async Task<InvoiceDto?> GetLastInvoiceWithPOSTerminalPayment(GetLastInvoiceWithPOSTerminalPaymentQuery request, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // A payment with a nonzero AutoPayments counts as a terminal payment, the same test that
        // TakeOffChange uses to leave such payments untouched.
        var invoice = await Issued(WithDetails(dbContext))
            .Where(i => i.InvoicePayments.Any(p => p.AutoPayments != null && p.AutoPayments != 0))
            .OrderByDescending(i => i.IssueDateTime)
            .FirstOrDefaultAsync(cancellationToken);
        return invoice == null ? null : ToDto(invoice);
    }

    /// <summary>
    /// Vouchers sold on issued invoices, one per voucher line.
    /// </summary>
    public async Task<List<VoucherDto>?> GetVoucherItems(GetVoucherItemsQuery request, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Only Completed invoices count, and lines with zero or negative quantity are left out.
        // Both dates in the result come from the invoice's issue time.
        return await dbContext.InvoiceItems.AsNoTracking()
            .Where(i => i.VoucherType != (int)VoucherType.None && i.Quantity > 0 && i.Invoice.DocumentStatus == DocumentStatus.Completed)
            .Select(i => new VoucherDto
            {
                Serial = i.SerialNumber,
                ItemCode = i.ItemCode,
                Price = i.Price,
                IssueDateTime = i.Invoice.IssueDateTime,
                SaleDateTime = i.Invoice.IssueDateTime,
            })
            .ToListAsync(cancellationToken);
    }

    public async Task<InvoiceMonriPosTerminalLogDto?> GetInvoicePosTerminalLog(GetMonriPosTerminalLogQuery request, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        var logs = await dbContext.InvoiceMonriPosTerminalLogs.AsNoTracking()
            .Where(l => l.InvoiceId == request.InvoiceId)
            .ToListAsync(cancellationToken);
        // The terminal's transaction sequence is compared with the log's InvoiceNumber as text,
        // and the last matching log in loaded order wins.
        var log = logs.LastOrDefault(l => l.InvoiceNumber.ToString() == request.TransactionSequence);
        return log == null ? null : Mapper.Map<InvoiceMonriPosTerminalLogDto>(log);
    }

    /// <summary>
    /// Null when the invoice does not refer to another invoice, or that invoice is not stored
    /// here; otherwise whether it takes back every line of it.
    /// </summary>
    public async Task<bool?> IsFullVoid(InvoiceDto Invoice)
    {
        // A reference number that is not an integer, such as one with letters, gives null just
        // like a missing reference.
        if (string.IsNullOrEmpty(Invoice.RefInvoiceNumber) || !int.TryParse(Invoice.RefInvoiceNumber, out var refNumber))
        {
            return null;
        }
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        // The referred invoice must match premise, device, number and year, and must be issued.
        var original = await Issued(dbContext.Invoices.Include(i => i.InvoiceItems))
            .FirstOrDefaultAsync(i => i.InvoiceNumber == refNumber && i.Year == Invoice.RefInvoiceYear
                && i.BusinessPremiseId == Invoice.RefInvoiceBusinessPremiseId && i.ElectronicDeviceId == Invoice.RefInvoiceElectroniceDeviceId);
        if (original == null)
        {
            return null;
        }
        // Compares line counts only: a storno of 3 lines against an original of 3 lines gives
        // true, and 2 lines against 3 gives false.
        return Invoice.Items.Count >= original.InvoiceItems.Count;
    }

    #endregion

    #region Drafts

    /// <summary>
    /// Stores the invoice as given; a new invoice without a status is a draft. Components are
    /// stored below their compound line only. An invoice already stored (the empty draft the
    /// register reuses for a new document) is left as it is: false, nothing new stored.
    /// </summary>
    public async Task<bool> NewInvoice(NewInvoiceCommand command, CancellationToken cancellationToken = default)
    {
        var invoice = Mapper.Map<InvoiceEntity>(command.Invoice);
        // A status given by the caller is kept; only a missing one becomes Draft.
        invoice.DocumentStatus ??= DocumentStatus.Draft;
        // A new invoice has no payment changes of its own (ChangePayments records them); those a
        // storno copies from the invoice it voids stay with that invoice.
        invoice.InvoicePaymentChanges.Clear();
        // The lines are prepared before the context exists, so the components hang under their
        // compound line when the invoice is added.
        foreach (var item in invoice.InvoiceItems)
        {
            PrepareLine(item);
        }

        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The existence check comes before Add, so a repeated id returns false without touching
        // the stored invoice.
        if (await dbContext.Invoices.AnyAsync(i => i.Id == invoice.Id, cancellationToken))
            return false;
        dbContext.Invoices.Add(invoice);
        // True when at least one row was written.
        return await dbContext.SaveChangesAsync(cancellationToken) > 0;
    }

    /// <summary>
    /// A line is stored with its components below it only, and with an empty serial number and
    /// EAN where the DTO has none (the columns hold no null).
    /// </summary>
    private static void PrepareLine(InvoiceItem item)
    {
        // Fills only missing values; a serial number or EAN already given is kept.
        item.SerialNumber ??= string.Empty;
        item.EAN ??= string.Empty;
        foreach (var component in item.ComponentItems)
        {
            // Clearing the invoice link keeps the component out of the invoice's InvoiceItems,
            // which is why totals, taxes and line counts see top-level lines only.
            component.InvoiceId = null!;
            component.Invoice = null!;
            // Links to the parent's Id, so the parent must have its id before this runs, as
            // AddInvoiceItem and CorrectInvoice assign ids first. The call recurses through any
            // depth of components.
            component.CompoundId = item.Id;
            PrepareLine(component);
        }
    }

    /// <summary>
    /// Adds a line with fresh ids; a line of a compound belongs to its compound line, not to the
    /// invoice. A line without a position goes after the last one.
    /// </summary>
    public async Task<Result<InvoiceItemDto>> AddInvoiceItem(AddInvoiceItemCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
            if (command.InvoiceItemDto == null)
            {
                // Thrown only to be caught below, so a missing DTO comes back as a failed result
                // with this message.
                throw new Exception("command.InvoiceItemDto == null");
            }

            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            var newItem = Mapper.Map<InvoiceItem>(command.InvoiceItemDto);
            // A fresh id on every call, so adding the same DTO twice gives two lines.
            newItem.Id = GuidHelper.GetUUID();
            newItem.ComponentItems = new List<InvoiceItem>();

            if (!string.IsNullOrEmpty(command.CompoundId))
            {
                newItem.CompoundId = command.CompoundId;
                // A component line has no invoice link; it reaches the invoice only through its
                // compound line.
                newItem.InvoiceId = null!;
            }

            if (command.InvoiceItemDto.ConsecutiveNr == null)
            {
                newItem.ConsecutiveNr = 1 + (await dbContext.InvoiceItems
                    .Where(i => newItem.CompoundId != null ? i.CompoundId == newItem.CompoundId : i.InvoiceId == newItem.InvoiceId)
                    .MaxAsync(i => (int?)i.ConsecutiveNr, cancellationToken) ?? 0);
            }

            // Sub-items are numbered 1, 2, 3 in the order given; any numbers they carried are
            // overwritten.
            int consecutiveId = 1;
            foreach (var sub in command.InvoiceItemDto.SubItems)
            {
                var newSub = Mapper.Map<InvoiceItem>(sub);
                newSub.Id = GuidHelper.GetUUID();
                newSub.ComponentItems = new List<InvoiceItem>();
                newSub.ConsecutiveNr = consecutiveId++;
                newItem.ComponentItems.Add(newSub);
            }
            // Runs after every id is set, so each sub-item's CompoundId points to the new line.
            PrepareLine(newItem);

            dbContext.InvoiceItems.Add(newItem);
            // Zero rows written is reported as a failure rather than thrown.
            if (await dbContext.SaveChangesAsync(cancellationToken) == 0)
            {
                return Result<InvoiceItemDto>.Failure("No rows were affected");
            }
            return Result<InvoiceItemDto>.Success(Mapper.Map<InvoiceItemDto>(newItem));
        }
        catch (Exception ex)
        {
            return Result<InvoiceItemDto>.Failure(ex.Message);
        }
    }

    /// <summary>
    /// Writes the line's and its components' values; their place on the invoice is kept. False
    /// when the line or one of its components is not stored, and then nothing is written.
    /// </summary>
    public async Task<bool> UpdateInvoiceItem(UpdateInvoiceItemCommand command, CancellationToken cancellationToken = default)
    {
        if (command.InvoiceItemDto == null)
        {
            return false;
        }

        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The line itself is handled first and then its sub-items, each looked up by id with its
        // own query.
        foreach (var dto in command.InvoiceItemDto.SubItems.Prepend(command.InvoiceItemDto))
        {
            var existing = await dbContext.InvoiceItems.FirstOrDefaultAsync(i => i.Id == dto.Id, cancellationToken);
            if (existing == null)
            {
                // The context is disposed without saving, so values already set on earlier lines
                // are lost with it.
                return false;
            }
            var values = Mapper.Map<InvoiceItem>(dto);
            // The stored invoice and compound links are copied into the new values, so a DTO can
            // never move a line to another invoice or compound.
            values.InvoiceId = existing.InvoiceId;
            values.CompoundId = existing.CompoundId;
            values.ComponentItems = [];
            // Fills a missing serial number or EAN with empty text before the values are copied.
            PrepareLine(values);
            dbContext.Entry(existing).CurrentValues.SetValues(values);
        }
        await dbContext.SaveChangesAsync(cancellationToken);
        return true;
    }

    /// <summary>
    /// Removes the line with its components.
    /// </summary>
    public async Task<bool> RemoveInvoiceItem(RemoveInvoiceItemCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Components are loaded one level deep, which is how AddInvoiceItem stores them.
        var existing = await dbContext.InvoiceItems
            .Include(i => i.ComponentItems)
            .FirstOrDefaultAsync(i => i.Id == command.InvoiceItemDto.Id, cancellationToken);
        if (existing == null)
        {
            return false;
        }
        dbContext.InvoiceItems.RemoveRange(existing.ComponentItems);
        dbContext.InvoiceItems.Remove(existing);
        // True only when rows were deleted; a line that is not found returns false before any
        // save.
        return await dbContext.SaveChangesAsync(cancellationToken) > 0;
    }

    /// <summary>
    /// Deletes one draft, or with DiscardAll every draft; issued invoices are never deleted.
    /// </summary>
    public async Task<bool> DiscardDraftInvoice(DiscardDraftInvoiceCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The Drafts filter is what keeps issued invoices out. Without DiscardAll, only the draft
        // with the command's id matches, and an unknown id gives false.
        var drafts = await Drafts(dbContext.Invoices.Include(i => i.InvoiceItems).ThenInclude(i => i.ComponentItems).Include(i => i.InvoicePayments))
            .Where(i => command.DiscardAll || i.Id == command.Id)
            .ToListAsync(cancellationToken);
        if (drafts.Count == 0)
        {
            return false;
        }
        foreach (var draft in drafts)
        {
            // Components, lines and payments are all marked removed together with the invoice and
            // go in the same save.
            dbContext.InvoiceItems.RemoveRange(draft.InvoiceItems.SelectMany(i => i.ComponentItems));
            dbContext.InvoiceItems.RemoveRange(draft.InvoiceItems);
            dbContext.InvoicePayments.RemoveRange(draft.InvoicePayments);
            dbContext.Invoices.Remove(draft);
        }
        return await dbContext.SaveChangesAsync(cancellationToken) > 0;
    }

    /// <summary>
    /// A null name is stored as empty text, which keeps the draft counted as empty by EmptyDrafts
    /// when it has no lines or customer.
    /// </summary>
    public Task<bool> UpdateInvoiceDraftName(UpdateInvoiceDraftNameCommand command, CancellationToken cancellationToken = default) =>
        UpdateAsync(command.Id, i => i.DraftName = command.DraftName ?? string.Empty, cancellationToken);

    /// <summary>
    /// A customer from the business registry (VPI) gets temporary id 1 and one entered by hand
    /// (not found anywhere) 3; without a person every customer field is cleared and the caller's
    /// flag is kept.
    /// </summary>
    public Task<bool> UpdateInvoiceLegalPerson(UpdateInvoiceLegalPersonCommand command, CancellationToken cancellationToken = default) =>
        UpdateAsync(command.Id, invoice =>
        {
            var person = command.Person;
            // With a person, its response type decides: the registry gives 1, not found gives 3,
            // and any other response gives 0.
            invoice.CustomerTempId = person == null ? command.IsTemporaryPersonId
                : person.ResponseType == LegalPersonResponse.VPI ? 1
                : person.ResponseType == LegalPersonResponse.NotFound ? 3 : 0;
            // Without a person, every text field becomes empty, the discount becomes null and both
            // flags become false.
            invoice.CustomerId = person?.Id ?? string.Empty;
            invoice.CustomerName = person?.Name ?? string.Empty;
            invoice.CustomerAddress = person?.Address ?? string.Empty;
            invoice.CustomerStreetNumber = person?.StreetNumber ?? string.Empty;
            invoice.CustomerPost = person?.PostCode ?? string.Empty;
            invoice.CustomerCity = person?.City ?? string.Empty;
            invoice.CustomerCountry = person?.CountryCode ?? string.Empty;
            invoice.CustomerVAT = person?.VatNumber ?? string.Empty;
            invoice.CustomerVATLiability = person?.VATLiability ?? VATLiability.NoData;
            invoice.CustomerRegistrationNumber = person?.RegistrationNumber ?? string.Empty;
            invoice.CustomerIdentificationNumber = person?.IdentificationNumber ?? string.Empty;
            invoice.CustomerIBANNumber = person?.IBANNumber ?? string.Empty;
            invoice.CustomerPhoneNumber = person?.PhoneNumber ?? string.Empty;
            invoice.CustomerGSM = person?.GSM ?? string.Empty;
            invoice.CustomerEMail = person?.EMail ?? string.Empty;
            invoice.CustomerTypeId = person?.TypeId ?? string.Empty;
            invoice.CustomerDiscount = person?.Discount;
            invoice.SaveToCodeTable = person?.SaveToCodeTable ?? false;
            invoice.HasLoyalityCard = person?.LoyalityCardValid ?? false;
        }, cancellationToken);

    public Task<bool> UpdateInvoiceHeaderFooterDescription(UpdateInvoiceHeaderFooterDescriptionCommand command, CancellationToken cancellationToken = default) =>
        UpdateAsync(command.Id, i =>
        {
            i.HeaderDescription = command.HeaderDescription;
            i.FooterDescription = command.FooterDescription;
        }, cancellationToken);

    public Task<bool> UpdateInvoiceReferenceConnection(UpdateInvoiceReferenceConnectionCommand command, CancellationToken cancellationToken = default) =>
        UpdateAsync(command.Id, i =>
        {
            // Text keys that are null are stored as empty text; the number, year and dates are
            // stored as given, nulls included.
            i.RefInvoiceStorage = command.RefInvoiceStorage;
            i.RefInvoiceNumber = command.RefInvoiceNumber;
            i.RefInvoiceBusinessPremiseId = command.RefInvoiceBusinessPremiseId ?? string.Empty;
            i.RefInvoiceElectroniceDeviceId = command.RefInvoiceElectroniceDeviceId ?? string.Empty;
            i.RefInvoiceYear = command.RefInvoiceYear;
            i.RefInvoiceBookNumber = command.RefInvoiceBookNumber ?? string.Empty;
            i.RefInvoiceIssueDateTime = command.RefInvoiceIssueDateTime;
        }, cancellationToken);

    public Task<bool> UpdateInvoiceRef(InvoiceDto Invoice) =>
        UpdateAsync(Invoice.Id, i =>
        {
            // Unlike UpdateInvoiceReferenceConnection, this also writes the void status and the
            // sales-book reference fields.
            i.VoidStatus = Invoice.VoidStatus;
            i.RefInvoiceStorage = Invoice.RefInvoiceStorage;
            i.RefInvoiceNumber = Invoice.RefInvoiceNumber;
            i.RefInvoiceInternalNumber = Invoice.RefInvoiceInternalNumber ?? string.Empty;
            i.RefInvoiceBusinessPremiseId = Invoice.RefInvoiceBusinessPremiseId ?? string.Empty;
            i.RefInvoiceElectroniceDeviceId = Invoice.RefInvoiceElectroniceDeviceId ?? string.Empty;
            i.RefInvoiceYear = Invoice.RefInvoiceYear;
            i.RefInvoiceBookNumber = Invoice.RefInvoiceBookNumber ?? string.Empty;
            i.RefInvoiceIssueDateTime = Invoice.RefInvoiceIssueDateTime;
            i.RefSalesBookInvoiceNumber = Invoice.RefSalesBookInvoiceNumber ?? string.Empty;
            i.RefSalesBookSetNumber = Invoice.RefSalesBookSetNumber ?? string.Empty;
            i.RefSalesBookSerialNumber = Invoice.RefSalesBookSerialNumber ?? string.Empty;
            i.RefSalesBookInvoiceDate = Invoice.RefSalesBookInvoiceDate;
        });

    /// <summary>
    /// Writes the return reason into every line of the invoice.
    /// </summary>
    public async Task<bool> SetItemReturnReason(InvoiceDto Invoice, string Reason)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        // Only top-level lines have the invoice link, so components keep their descriptions.
        var items = await dbContext.InvoiceItems.Where(i => i.InvoiceId == Invoice.Id).ToListAsync();
        if (items.Count == 0)
        {
            return false;
        }
        // The reason replaces each line's description rather than adding to it.
        items.ForEach(i => i.Description = Reason);
        await dbContext.SaveChangesAsync();
        return true;
    }

    public Task<bool> UpdateDiscount(InvoiceDto invoice) =>
        UpdateAsync(invoice.Id, i =>
        {
            // Only the header fields are written; lines and totals are not recalculated here.
            i.DiscountPercent = invoice.DiscountPercent;
            i.DiscountInAmount = invoice.DiscountInAmount;
        });

    public Task<bool> UpdateInvoiceTerminalData(InvoiceDto Invoice) =>
        UpdateAsync(Invoice.Id, i => i.PosTerminalSlip = Invoice.PosTerminalSlip);

    public Task<bool> UpdateInvoiceCloseCustomerOrderType(InvoiceDto Invoice) =>
        UpdateAsync(Invoice.Id, i => i.CloseCustomerOrder = Invoice.CloseCustomerOrder);

    /// <summary>
    /// The invoice's issue date follows the sales-book date, as the header sets it on the open
    /// invoice.
    /// </summary>
    public async Task<Result> UpdateSalesBookConnection(string invoiceId, SalesBookDto salesBook)
    {
        try
        {
            // UpdateAsync never returns false, so only an exception can make this method fail.
            await UpdateAsync(invoiceId, i =>
            {
                i.SalesBookInvoiceNumber = salesBook.InvoiceNumber;
                i.SalesBookSerialNumber = salesBook.SerialNumber;
                i.SalesBookInvoiceDate = salesBook.IssueDateTime;
                i.IssueDateTime = salesBook.IssueDateTime;
            });
            return Result.Success();
        }
        catch (InvalidOperationException ex)
        {
            // A missing invoice is reported to the header as a failed save.
            return Result.Failure(ex);
        }
    }

    public Task<bool> UpdateInvoiceDocument(UpdateInvoiceDocumentCommand command, CancellationToken cancellationToken = default) =>
        UpdateAsync(command.Id, i => i.Document = command.Document, cancellationToken);

    public Task<bool> UpdateInvoiceFiscalChoice(UpdateInvoiceFiscalChoiceCommand command, CancellationToken cancellationToken = default) =>
        UpdateAsync(command.Id, i => i.IsFiscalInvoice = command.IsFiscalInvoice, cancellationToken);

    #endregion

    #region Finishing

    /// <summary>
    /// Recalculates every line, stores the payments with the change taken off the cash payments,
    /// and issues the invoice.
    /// </summary>
    public Task<InvoiceDto> FinishInvoice(FinishInvoiceCommand command, CancellationToken cancellationToken = default) =>
        Finish(command, true, cancellationToken);

    /// <summary>
    /// Issues the invoice with its lines and the payments as they are.
    /// </summary>
    public Task<InvoiceDto> FinishInvoiceAsIs(FinishInvoiceCommand command, CancellationToken cancellationToken = default) =>
        Finish(command, false, cancellationToken);

    private async Task<InvoiceDto> Finish(FinishInvoiceCommand command, bool recalculate, CancellationToken cancellationToken)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Full details are loaded because the lines, components and payments are all read or
        // replaced below.
        var invoice = await WithDetails(dbContext).FirstOrDefaultAsync(i => i.Id == command.Id, cancellationToken)
            ?? throw new InvalidOperationException($"Invoice {command.Id} does not exist!");

        // An invoice that is already issued is not issued again.
        if (invoice.DocumentStatus != null && invoice.DocumentStatus != DocumentStatus.Draft)
        {
            return null!;
        }

        if (recalculate)
        {
            // Recalculation must come before SetTotals, because the totals are sums of the
            // recalculated line values.
            Recalculate(invoice.InvoiceItems, command.CompoundMode);
        }
        SetTotals(invoice);

        var payments = Mapper.Map<List<InvoicePayment>>(command.Payments);
        if (recalculate)
        {
            // Without recalculation the payments are stored exactly as given, even when they
            // exceed the total.
            TakeOffChange(payments, invoice.TotalPayment ?? 0);
        }
        // Any payments stored on the draft are replaced by the command's payments.
        dbContext.InvoicePayments.RemoveRange(invoice.InvoicePayments);
        foreach (var payment in payments)
        {
            payment.Id = GuidHelper.GetUUID();
            payment.InvoiceId = invoice.Id;
            // Only the foreign key links the payment; the navigation is cleared before the payment
            // is added.
            payment.Invoice = null;
            dbContext.InvoicePayments.Add(payment);
        }

        invoice.IssueDateTime = DateTime.Now;
        // A year already set is kept; otherwise it comes from the issue time just set.
        invoice.Year = invoice.Year > 0 ? invoice.Year : invoice.IssueDateTime.Value.Year;
        // A draft stored without a number holds 0 (the mapping fills empty numbers with 0); it
        // takes the next number of the device's issued invoices.
        invoice.InvoiceNumber = command.InvoiceNumber ?? (invoice.InvoiceNumber > 0 ? invoice.InvoiceNumber : null)
            ?? 1 + await LastInvoiceNumber(dbContext, invoice.BusinessPremiseId, invoice.ElectronicDeviceId, invoice.Year.Value, false, cancellationToken);
        invoice.DocumentStatus = DocumentStatus.Completed;
        // FullSync makes the next synchronization send the whole invoice.
        invoice.SynchronizationStatus = SynchronizationStatus.FullSync;

        await dbContext.SaveChangesAsync(cancellationToken);
        return ToDto(invoice);
    }

    /// <summary>
    /// Recalculates the lines with the program's calculation and writes the amounts back.
    /// </summary>
    private void Recalculate(IEnumerable<InvoiceItem> items, int compoundMode)
    {
        foreach (var item in items)
        {
            // The calculation works on a DTO, so each line is mapped, calculated, and its amounts
            // copied back.
            var dto = Mapper.Map<InvoiceItemDto>(item);
            CalculationService.CalculateDocumentItem(dto, true, compoundMode);
            CopyAmounts(dto, item);
            foreach (var component in item.ComponentItems)
            {
                // Components are matched to the DTO's sub-items by id; a component with no match
                // keeps its stored amounts.
                var calculated = dto.SubItems.FirstOrDefault(s => s.Id == component.Id);
                if (calculated != null)
                {
                    CopyAmounts(calculated, component);
                }
            }
        }
    }

    private static void CopyAmounts(InvoiceItemDto source, InvoiceItem target)
    {
        // Only prices, values and VAT amounts are copied; quantity, VAT rate and links stay as
        // stored.
        target.BasePrice = source.BasePrice;
        target.BaseValue = source.BaseValue;
        target.BasePriceWithoutVAT = source.BasePriceWithoutVAT;
        target.BaseValueWithoutVAT = source.BaseValueWithoutVAT;
        target.Price = source.Price;
        target.Value = source.Value;
        target.PriceWithoutVAT = source.PriceWithoutVAT;
        target.ValueWithoutVAT = source.ValueWithoutVAT;
        target.VATBase = source.VATBase;
        target.VATAmount = source.VATAmount;
    }

    /// <summary>
    /// Totals as InvoiceDto computes them: gross before discounts, to pay, the discount between
    /// them and the amount without VAT.
    /// </summary>
    private static void SetTotals(InvoiceEntity invoice)
    {
        // For example, lines with BaseValue 100 and 50 and Value 90 and 50 give TotalAmount 150,
        // TotalPayment 140 and TotalDiscount 10. Components are not summed.
        invoice.TotalAmount = invoice.InvoiceItems.Sum(i => i.BaseValue ?? 0);
        invoice.TotalPayment = invoice.InvoiceItems.Sum(i => i.Value ?? 0);
        invoice.TotalDiscount = invoice.TotalAmount - invoice.TotalPayment;
        invoice.TotalPaymentWithoutVAT = invoice.InvoiceItems.Sum(i => i.ValueWithoutVAT ?? 0);
    }

    /// <summary>
    /// What is paid over the total is change given back: it comes off the manual (cash) payments,
    /// last first, so the stored payments add up to the total. Terminal payments stay as paid, and
    /// a return (negative total) gives no change.
    /// </summary>
    private static void TakeOffChange(List<InvoicePayment> payments, decimal total)
    {
        if (total < 0)
        {
            return;
        }
        // For example, with a total of 45 and cash payments of 20 and then 50, the change is 25.
        // The last payment drops to 25 and the loop stops, so 20 plus 25 make 45.
        var change = payments.Sum(p => p.Amount ?? 0) - total;
        foreach (var payment in payments.Where(p => (p.AutoPayments ?? 0) == 0).Reverse())
        {
            if (change <= 0)
            {
                break;
            }
            // Math.Min keeps every payment at zero or above, even when the change is larger than
            // the payment.
            var taken = Math.Min(change, payment.Amount ?? 0);
            payment.Amount -= taken;
            change -= taken;
        }
    }

    /// <summary>
    /// Technical correction of an issued invoice: its lines and payments are replaced, the
    /// payments are recorded as changes with the reason, and the invoice is sent again.
    /// </summary>
    public async Task<InvoiceDto> CorrectInvoice(CorrectInvoiceCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        var invoice = await WithDetails(dbContext).FirstOrDefaultAsync(i => i.Id == command.Invoice.Id, cancellationToken)
            ?? throw new InvalidOperationException($"Invoice {command.Invoice.Id} does not exist!");

        // Components are removed along with the lines they belong to, since they are not reached
        // through the invoice.
        dbContext.InvoiceItems.RemoveRange(invoice.InvoiceItems.SelectMany(i => i.ComponentItems));
        dbContext.InvoiceItems.RemoveRange(invoice.InvoiceItems);
        var items = Mapper.Map<List<InvoiceItem>>(command.Invoice.Items);
        foreach (var item in items)
        {
            item.Id = GuidHelper.GetUUID();
            item.InvoiceId = invoice.Id;
            item.Invoice = null!;
            // The components also get fresh ids before PrepareLine links them to the new id of
            // their line.
            item.ComponentItems.ForEach(c => c.Id = GuidHelper.GetUUID());
            PrepareLine(item);
            dbContext.InvoiceItems.Add(item);
        }
        // The collection is replaced, so SetTotals and ToDto see only the new lines.
        invoice.InvoiceItems = items;
        Recalculate(items, command.CompoundMode);
        SetTotals(invoice);

        var payments = new List<InvoicePayment>();
        foreach (var (method, paid) in command.Payments)
        {
            var payment = Mapper.Map<InvoicePayment>(paid);
            // Each payment gets its method from the pair when its own method is empty.
            payment.PaymentMethod = string.IsNullOrEmpty(payment.PaymentMethod) ? method.Id : payment.PaymentMethod;
            payments.Add(payment);
        }
        // No change is taken off here; the payments are stored as given and recorded as a change
        // under the command's name and reason.
        ReplacePayments(dbContext, invoice, payments, command.Change);

        // Set whatever the previous status was, unlike MarkChanged, so even an invoice not yet
        // sent goes out as a correction.
        invoice.SynchronizationStatus = SynchronizationStatus.TechnicalCorrection;
        await dbContext.SaveChangesAsync(cancellationToken);
        return ToDto(invoice);
    }

    /// <summary>
    /// Only a draft is open again; the payments of the issued invoice are removed.
    /// </summary>
    public async Task<InvoiceDto> UnfinishInvoice(UnfinishInvoiceCommand request, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        var invoice = await WithDetails(dbContext).FirstOrDefaultAsync(i => i.Id == request.Id, cancellationToken)
            ?? throw new InvalidOperationException($"Invoice {request.Id} does not exist!");
        // The payments are removed from the database and from the loaded collection, so the
        // returned DTO shows none.
        dbContext.InvoicePayments.RemoveRange(invoice.InvoicePayments);
        invoice.InvoicePayments.Clear();
        // Number, lines, EOR and totals stay as they were; only the status, payments and sync
        // status change.
        invoice.DocumentStatus = DocumentStatus.Draft;
        // A null status takes the invoice out of every unsynchronized query until it is finished
        // again.
        invoice.SynchronizationStatus = null;
        await dbContext.SaveChangesAsync(cancellationToken);
        return ToDto(invoice);
    }

    /// <summary>
    /// Sends the invoice to the loyalty programme; the balances come back on the invoice. When
    /// the back end cannot be reached the invoice is marked for a later loyalty sync.
    /// </summary>
    public async Task<InvoiceDto> SetLoyalityPoints(InvoiceDto invoice, CancellationToken cancellationToken = default)
    {
        if (!invoice.HasLoyalityCard)
        {
            return invoice;
        }

        var result = await Mediator.Send(new SetLoyalityPointsCommand { Invoice = invoice }, cancellationToken);
        // Success needs both a succeeded result and data; anything else marks the points for a
        // later sync.
        invoice.HasLoyalityCalculationSucceeded = result.Succeeded && result.Data != null;
        invoice.LoyalityPointsUnsynchronized = !invoice.HasLoyalityCalculationSucceeded;
        if (invoice.HasLoyalityCalculationSucceeded)
        {
            // On failure the DTO's earlier balances are kept and written back unchanged.
            invoice.LoyalityStartingBalance = result.Data!.StartingBalance;
            invoice.LoyalityNewBalance = result.Data.NewBalance;
        }

        // Saved in a new context, so a missing invoice throws here after the mediator call was
        // already made.
        await UpdateAsync(invoice.Id, i =>
        {
            i.LoyalityStartingBalance = invoice.LoyalityStartingBalance;
            i.LoyalityNewBalance = invoice.LoyalityNewBalance;
            i.LoyalityPointsUnsynchronized = invoice.LoyalityPointsUnsynchronized;
        }, cancellationToken);
        return invoice;
    }

    #endregion

    #region Issued invoices

    /// <summary>
    /// A change to an invoice already sent makes only the change go out; one not yet sent goes
    /// out in full anyway.
    /// </summary>
    private static void MarkChanged(InvoiceEntity invoice, SynchronizationStatus change)
    {
        // For example, a Synchronized invoice that gets a print copy becomes PrintCopySync.
        // FullSync stays FullSync, so the full send includes the copy. A pending status is never
        // replaced, so only one kind of change waits at a time.
        if (invoice.SynchronizationStatus == SynchronizationStatus.Synchronized)
        {
            invoice.SynchronizationStatus = change;
        }
    }

    /// <summary>
    /// Replaces the invoice's payments. The first change keeps the original payments as changes
    /// of sequence 0 (tag "O"); each change then stores the new payments under the next sequence
    /// with its name, reason and tag.
    /// </summary>
    private void ReplacePayments(PosDbContext dbContext, InvoiceEntity invoice, List<InvoicePayment> payments, IssuedInvoiceChangeModel? change)
    {
        // Relies on the caller having loaded the changes; without them the count is 0 and the
        // originals would be copied again.
        if (invoice.InvoicePaymentChanges.Count == 0)
        {
            foreach (var original in invoice.InvoicePayments)
            {
                var originalChange = Mapper.Map<InvoiceChanges>(original);
                // The copies are added to the context, not to the loaded collection, so the next
                // sequence below still comes out as 1.
                originalChange.Sequence = 0;
                originalChange.Invoice = null;
                dbContext.InvoiceChanges.Add(originalChange);
            }
        }
        // For example, no changes give sequence 1, and changes up to sequence 2 give 3.
        var sequence = 1 + (invoice.InvoicePaymentChanges.Count == 0 ? 0 : invoice.InvoicePaymentChanges.Max(c => c.Sequence));

        dbContext.InvoicePayments.RemoveRange(invoice.InvoicePayments);
        foreach (var payment in payments)
        {
            payment.Id = GuidHelper.GetUUID();
            payment.InvoiceId = invoice.Id;
            payment.Invoice = null;
            dbContext.InvoicePayments.Add(payment);
            // Every new payment gets a change row under the same sequence, linked by the payment's
            // id and stamped with the local time.
            dbContext.InvoiceChanges.Add(new InvoiceChanges
            {
                InvoiceId = invoice.Id,
                PaymentId = payment.Id,
                PaymentMethod = payment.PaymentMethod,
                Amount = payment.Amount,
                CardNumber = payment.CardNumber,
                Sequence = sequence,
                Name = change?.Name ?? string.Empty,
                Reason = change?.Reason ?? string.Empty,
                Tag = change?.Tag ?? string.Empty,
                ChangeTime = DateTime.Now,
            });
        }
    }

    /// <summary>
    /// Gives an issued invoice the payments of the DTO, recorded as a change.
    /// </summary>
    private async Task<bool> ChangePayments(InvoiceDto Invoice, IssuedInvoiceChangeModel? change, SynchronizationStatus syncAs)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        // Only payments and changes are loaded, which is all that ReplacePayments reads.
        var invoice = await dbContext.Invoices
            .Include(i => i.InvoicePayments)
            .Include(i => i.InvoicePaymentChanges)
            .FirstOrDefaultAsync(i => i.Id == Invoice.Id);
        if (invoice == null)
        {
            return false;
        }

        ReplacePayments(dbContext, invoice, Mapper.Map<List<InvoicePayment>>(Invoice.Payments), change);
        // After the replacement, so an invoice already sent waits to send only this change.
        MarkChanged(invoice, syncAs);
        await dbContext.SaveChangesAsync();
        return true;
    }

    public Task<bool> UpdateInvoicePayments(InvoiceDto Invoice, IssuedInvoiceChangeModel change) =>
        ChangePayments(Invoice, change, SynchronizationStatus.PaymentSync);

    public Task<bool> InsertVoidChange(InvoiceDto Invoice, IssuedInvoiceChangeModel change) =>
        ChangePayments(Invoice, change, SynchronizationStatus.VoidSync);

    /// <summary>
    /// Drops the payment changes that were not confirmed yet.
    /// </summary>
    public async Task<Result> RevertPaymentChange(RevertPaymentChangeCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Only unconfirmed change rows are removed; the invoice's current payments and its
        // synchronization status are not touched.
        var changes = await dbContext.InvoiceChanges
            .Where(c => c.InvoiceId == command.InvoiceId && !c.Confirmed)
            .ToListAsync(cancellationToken);
        dbContext.InvoiceChanges.RemoveRange(changes);
        await dbContext.SaveChangesAsync(cancellationToken);
        return Result.Success();
    }

    /// <summary>
    /// Print copies are numbered from 0, the original, up.
    /// </summary>
    public async Task<DocumentPrintCopyDto> AddInvoicePrintCopy(AddInvoicePrintCopyCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The copies are loaded because the next copy number is derived from them.
        var invoice = await dbContext.Invoices.Include(i => i.InvoicePrintCopies)
            .FirstOrDefaultAsync(i => i.Id == command.Id, cancellationToken)
            ?? throw new InvalidOperationException($"Invoice {command.Id} does not exist!");

        var copy = NewPrintCopy(invoice, command.Description);
        MarkChanged(invoice, SynchronizationStatus.PrintCopySync);
        await dbContext.SaveChangesAsync(cancellationToken);
        return Mapper.Map<DocumentPrintCopyDto>(copy);
    }

    private static InvoicePrintCopy NewPrintCopy(InvoiceEntity invoice, string description)
    {
        var copy = new InvoicePrintCopy
        {
            CopyNumber = invoice.InvoicePrintCopies.Count == 0 ? 0 : (invoice.InvoicePrintCopies.Max(c => c.CopyNumber) ?? 0) + 1,
            CreatedDate = DateTime.Now,
            Description = description,
            InvoiceId = invoice.Id,
        };
        // Added to the tracked collection, so the save inserts it and a later copy in the same
        // context numbers after it.
        invoice.InvoicePrintCopies.Add(copy);
        return copy;
    }

    /// <summary>
    /// The number of the last print copy; null when the invoice was never printed.
    /// </summary>
    public async Task<int?> GetInvoicePrintCopyCounter(GetInvoicePrintCopyCounterCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // MaxAsync over nullable copy numbers gives null when the invoice has no copies.
        return await dbContext.InvoicePrintCopies
            .Where(c => c.InvoiceId == command.Id)
            .MaxAsync(c => c.CopyNumber, cancellationToken);
    }

    /// <summary>
    /// Every issued invoice gets its original print copy when it has none.
    /// </summary>
    public async Task SetMissingPrintCopies()
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        var invoices = await Issued(dbContext.Invoices.Include(i => i.InvoicePrintCopies))
            .Where(i => !i.InvoicePrintCopies.Any())
            .ToListAsync();
        // All copies and status changes are written in the single save after the loop.
        foreach (var invoice in invoices)
        {
            NewPrintCopy(invoice, string.Empty);
            MarkChanged(invoice, SynchronizationStatus.PrintCopySync);
        }
        await dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Stores the fiscal identifiers; with RequiresSync an invoice already sent sends them too.
    /// </summary>
    public Task<bool> UpdateInvoiceEOR(UpdateInvoiceEORCommand command, CancellationToken cancellationToken = default) =>
        UpdateAsync(command.Id, i =>
        {
            i.EOR = command.EOR;
            i.ZOI = command.ZOI;
            // Incremented on every call, even when the EOR given is empty.
            i.FiscalizationSequence++;
            // An empty EOR leaves the fiscal state as it was.
            if (!string.IsNullOrEmpty(command.EOR))
            {
                i.VATConfirmationStatus = FiscalizationState.Fiscalized;
            }
            if (command.RequiresSync)
            {
                MarkChanged(i, SynchronizationStatus.FiscalizationSync);
            }
        }, cancellationToken);

    public async Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoicePosTerminalLogDto Log)
    {
        // Each terminal type has its own log table; the log is tied to the invoice by its id.
        var log = Mapper.Map<InvoicePosTerminalLog>(Log);
        log.InvoiceId = Invoice.Id;
        return await AddLog(db => db.InvoicePosTerminalLogs.Add(log));
    }

    public async Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoiceSIXPaymentsPosTerminalLogDto Log)
    {
        var log = Mapper.Map<InvoiceSIXPaymentsPosTerminalLog>(Log);
        log.InvoiceId = Invoice.Id;
        return await AddLog(db => db.InvoiceSIXpaymentsPosTerminalLogs.Add(log));
    }

    public async Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoiceLannezoPosTerminalLogDto Log)
    {
        var log = Mapper.Map<InvoiceLannezoPosTerminalLog>(Log);
        log.InvoiceId = Invoice.Id;
        return await AddLog(db => db.InvoiceLannezoPosTerminalLogs.Add(log));
    }

    public async Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoiceMonriPosTerminalLogDto Log)
    {
        var log = Mapper.Map<InvoiceMonriPosTerminalLog>(Log);
        log.InvoiceId = Invoice.Id;
        return await AddLog(db => db.InvoiceMonriPosTerminalLogs.Add(log));
    }

    private async Task<bool> AddLog(Action<PosDbContext> add)
    {
        // Each log is written in a context of its own; true when the row was inserted.
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        add(dbContext);
        return await dbContext.SaveChangesAsync() > 0;
    }

    public async Task<Result<InvoicePosTerminalLogDto>> SetPosTerminalLog(SetPOSTerminalLogCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // A log saved again (the terminal's later responses and its result) updates its row.
        var log = await dbContext.InvoicePosTerminalLogs.FirstOrDefaultAsync(l => l.Id == command.Log.Id, cancellationToken);
        if (log != null)
        {
            // Mapping into the tracked row lets the context detect which columns changed.
            Mapper.Map(command.Log, log);
        }
        else
        {
            log = Mapper.Map<InvoicePosTerminalLog>(command.Log);
            dbContext.InvoicePosTerminalLogs.Add(log);
        }
        // A row saved again with identical values writes nothing and is reported as a failure.
        if (await dbContext.SaveChangesAsync(cancellationToken) == 0)
        {
            return Result<InvoicePosTerminalLogDto>.Failure("No rows were affected");
        }
        return Result<InvoicePosTerminalLogDto>.Success(Mapper.Map<InvoicePosTerminalLogDto>(log));
    }

    #endregion

    #region Synchronization

    public async Task<Result> MarkInvoiceForSynchronization(SetInvoiceForSynchronizationCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Matches number and year only, so issued invoices of every premise and device with that
        // number get the status.
        var invoices = await Issued(dbContext.Invoices)
            .Where(i => i.InvoiceNumber == command.InvoiceNumber && i.Year == command.Year)
            .ToListAsync(cancellationToken);
        if (invoices.Count == 0)
        {
            return Result.Failure("Invoice not found!");
        }
        invoices.ForEach(i => i.SynchronizationStatus = command.SynchronizationStatus);
        await dbContext.SaveChangesAsync(cancellationToken);
        return Result.Success();
    }

    /// <summary>
    /// Issued invoices still waiting for any kind of sync, the ones ForceFullSyncForUnsynchronizedInvoices marks.
    /// </summary>
    public async Task<int> GetUnsynchronizedInvoiceCount(CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Invoices with a null status are not counted.
        return await Issued(dbContext.Invoices)
            .CountAsync(i => i.SynchronizationStatus != null && i.SynchronizationStatus != SynchronizationStatus.Synchronized, cancellationToken);
    }

    /// <summary>
    /// Every issued invoice still waiting for any kind of sync is sent whole by the next sync.
    /// </summary>
    public async Task<Result> ForceFullSyncForUnsynchronizedInvoices(CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        var invoices = await Issued(dbContext.Invoices)
            .Where(i => i.SynchronizationStatus != null && i.SynchronizationStatus != SynchronizationStatus.Synchronized)
            .ToListAsync(cancellationToken);
        // Any pending kind of change becomes a full send; with nothing waiting, this still
        // succeeds.
        invoices.ForEach(i => i.SynchronizationStatus = SynchronizationStatus.FullSync);
        await dbContext.SaveChangesAsync(cancellationToken);
        return Result.Success();
    }

    /// <summary>
    /// Returns success with nothing to do when no invoice is waiting.
    /// </summary>
    public async Task<Result<bool>> TriggerSynchronization(SynchronizationInvoiceTriggerCommand command, CancellationToken cancellationToken = default)
    {
        // Takes the pending invoices of every premise and device, with their full details.
        var invoices = (await GetInvoiceWithTempId(new GetTempInvoicesQuery(), cancellationToken)).ToList();
        if (invoices.Count == 0)
        {
            return Result<bool>.Success(true);
        }
        return await SynchronizeInvoices(new SynchronizeInvoiceCommand { Invoices = invoices }, cancellationToken);
    }

    /// <summary>
    /// The invoice's status chooses what is sent: the whole invoice, or only its void, fiscal
    /// data, payments, print copies or technical correction. Each invoice the back end takes is
    /// marked synchronized.
    /// </summary>
    public async Task<Result<bool>> SynchronizeInvoices(SynchronizeInvoiceCommand query, CancellationToken cancellationToken = default)
    {
        try
        {
            // A null list sends nothing and succeeds. Each invoice is sent in a command of its
            // own.
            foreach (var invoice in query.Invoices ?? [])
            {
                // Synchronized, a null status and any other status send nothing and count 0.
                var sent = invoice.SynchronizationStatus switch
                {
                    SynchronizationStatus.FullSync => await Count(Mediator.Send(new SetInvoicesCommand { Invoices = [invoice] }, cancellationToken)),
                    SynchronizationStatus.VoidSync => await Count(Mediator.Send(new SetVoidInvoicesCommand { Invoices = [Mapper.Map<InvoiceUpdateVoidDto>(invoice)] }, cancellationToken)),
                    SynchronizationStatus.FiscalizationSync => await Count(Mediator.Send(new SetFiscalizationInvoicesCommand { Invoices = [Mapper.Map<InvoiceUpdateFiscalizationDto>(invoice)] }, cancellationToken)),
                    SynchronizationStatus.PaymentSync => await Count(Mediator.Send(new SetPaymentInvoicesCommand { Invoices = [invoice] }, cancellationToken)),
                    SynchronizationStatus.PrintCopySync => await Count(Mediator.Send(new SetPrintCopyInvoicesCommand { Invoices = [Mapper.Map<InvoiceUpdatePrintCopyDto>(invoice)] }, cancellationToken)),
                    SynchronizationStatus.TechnicalCorrection => await Count(Mediator.Send(new SetTechnicalCorrectionCommand { Invoices = [invoice] }, cancellationToken)),
                    _ => 0,
                };
                // Only when the back end returned at least one item; otherwise the status stays,
                // and the invoice is sent again by the next sync.
                if (sent > 0)
                {
                    // Done per invoice in a new context; a deleted invoice throws here and ends
                    // the loop through the catch below.
                    await UpdateAsync(invoice.Id, i => i.SynchronizationStatus = SynchronizationStatus.Synchronized, cancellationToken);
                }
            }
            return Result<bool>.Success(true);
        }
        catch (Exception e)
        {
            // Invoices already marked before the exception stay synchronized; the rest keep their
            // pending status.
            return Result<bool>.Failure(e.Message);
        }
    }

    private static async Task<int> Count<T>(Task<Result<IAsyncEnumerable<T>>> sending)
    {
        int count = 0;
        // The count grows only as the result's stream is read through to its end.
        await foreach (var _ in (await sending).Data)
        {
            count++;
        }
        return count;
    }

    /// <summary>
    /// Asks the back end which invoices fiscalized here it holds without fiscal data, and sends
    /// it their EOR/ZOI. A back end without the lookup is reported as unsupported.
    /// </summary>
    public async Task<Result<SyncEorZoiResultDto>> SyncEORZOI(CancellationToken cancellationToken = default)
    {
        var result = new SyncEorZoiResultDto();
        try
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            // Every issued invoice with a non-empty EOR, from every premise and device, is
            // checked.
            var fiscalized = await Issued(dbContext.Invoices.AsNoTracking()).Where(i => i.EOR != null && i.EOR != "").ToListAsync(cancellationToken);
            result.CheckedCount = fiscalized.Count;
            // A missing year or number is sent as 0.
            var query = new GetMissingFiscalizationInvoicesQuery
            {
                Invoices = fiscalized.Select(i => new InvoiceFiscalizationLookupDto
                {
                    Id = i.Id,
                    InternalInvoiceNumber = i.InternalInvoiceNumber,
                    Year = i.Year ?? 0,
                    InvoiceNumber = i.InvoiceNumber ?? 0,
                    BusinessPremiseId = i.BusinessPremiseId,
                    ElectronicDeviceId = i.ElectronicDeviceId
                }).ToList()
            };
            var missing = new List<InvoiceFiscalizationLookupDto>();
            // The back end streams back only the invoices that it holds without fiscal data.
            await foreach (var lookup in (await Mediator.Send(query, cancellationToken)).Data)
            {
                missing.Add(lookup);
            }
            result.MatchedCount = missing.Count;
            foreach (var lookup in missing)
            {
                // A returned id that is not among the local invoices is counted as skipped.
                var invoice = fiscalized.FirstOrDefault(i => i.Id == lookup.Id);
                if (invoice is null)
                {
                    result.SkippedCount++;
                    continue;
                }
                try
                {
                    // Mapped through InvoiceDto, so the fiscal data is built in the same way as
                    // for a regular fiscalization sync.
                    var fiscal = Mapper.Map<InvoiceUpdateFiscalizationDto>(Mapper.Map<InvoiceDto>(invoice));
                    var sent = await Count(Mediator.Send(new SetFiscalizationInvoicesCommand { Invoices = [fiscal] }, cancellationToken));
                    if (sent > 0) result.RepairedCount++; else result.FailedCount++;
                }
                catch (Exception e)
                {
                    // One failed invoice does not stop the rest; ErrorMessage keeps the last
                    // failure's message.
                    result.FailedCount++;
                    result.ErrorMessage = e.Message;
                }
            }
            result.Succeeded = result.FailedCount == 0;
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            result.Succeeded = false;
            result.UnsupportedBackend = true;
        }
        catch (Exception e)
        {
            result.Succeeded = false;
            result.ErrorMessage = e.Message;
        }
        // Always a successful result; the outcome is carried in the DTO's flags and counts.
        return Result<SyncEorZoiResultDto>.Success(result);
    }

    /// <summary>
    /// Stores the back end's invoices that are not here yet, as synchronized.
    /// </summary>
    public async Task<Result> GetExisitingInvoices(GetExistingInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        try
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            // A default query, so the back end decides which invoices are returned.
            await foreach (var remote in (await Mediator.Send(new RemoteInvoicesQuery(), cancellationToken)).Data)
            {
                // One existence query per remote invoice; one already stored here is left
                // unchanged.
                if (await dbContext.Invoices.AnyAsync(i => i.Id == remote.Id, cancellationToken))
                {
                    continue;
                }
                var invoice = Mapper.Map<InvoiceEntity>(remote);
                // Marked synchronized so that it is never sent back.
                invoice.SynchronizationStatus = SynchronizationStatus.Synchronized;
                foreach (var item in invoice.InvoiceItems)
                {
                    PrepareLine(item);
                }
                dbContext.Invoices.Add(invoice);
                // Saved per invoice, so invoices stored before a failure are kept.
                await dbContext.SaveChangesAsync(cancellationToken);
            }
            return Result.Success();
        }
        catch (Exception e)
        {
            return Result.Failure(e.Message);
        }
    }

    public async IAsyncEnumerable<InvoiceDto> GetRemoteInvoices(GetRemoteInvoicesQuery request, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // The request's filters are passed through unchanged, and the stream is forwarded as it
        // arrives.
        var result = await Mediator.Send(new RemoteInvoicesQuery
        {
            DateFrom = request.DateFrom,
            DateTo = request.DateTo,
            IgnoreCreatedBy = request.IgnoreCreatedBy,
            ReturnOtherRegisters = request.ReturnOtherRegisters,
            SearchQuery = request.SeachQuery,
        }, cancellationToken);
        await foreach (var invoice in result.Data)
        {
            yield return invoice;
        }
    }

    public async IAsyncEnumerable<InvoiceDto?> SearchRemoteInvoices(GetRemoteInvoicesQuery request, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Same filters as GetRemoteInvoices, but through the back end's search query; its items
        // may be null.
        var search = new SearchInvoicesQuery
        {
            DateFrom = request.DateFrom,
            DateTo = request.DateTo,
            IgnoreCreatedBy = request.IgnoreCreatedBy,
            ReturnOtherRegisters = request.ReturnOtherRegisters,
            SearchQuery = request.SeachQuery,
        };
        await foreach (var invoice in (await Mediator.Send(search, cancellationToken)).Data)
        {
            yield return invoice;
        }
    }

    #endregion
}
