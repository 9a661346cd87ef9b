using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.FURS.Commands;
using miteRen.Core.Application.Client.Features.FURS.Queries;
using miteRen.Core.Application.Client.Features.FURS.Services;
using miteRen.Core.Domain.Client.Entities.Invoice;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class FURSLogService : IFURSLogService
{
    private readonly IMapper Mapper;
    private readonly IPosDbContextFactory DbFactory;

    public FURSLogService(IMapper mapper, IPosDbContextFactory dbFactory)
    {
        Mapper = mapper;
        DbFactory = dbFactory;
    }

    public async Task<bool> AddFURSLog(AddFURSLogCommand command, CancellationToken cancellationToken = default)
    {
        // A missing log is rejected before a context is opened, so nothing is written.
        if (command.FURSLog == null)
        {
            throw new Exception("command.FURSLog == null");
        }

        var itemToAdd = command.FURSLog;

        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        var fursLog = Mapper.Map<FURSLog>(itemToAdd);
        
        dbContext.FURSLog.Add(fursLog);

        // The invoice is looked up through the same context so that the log insert and the
        // sequence bump are saved together in one SaveChanges.
        var invoice = await dbContext.Invoices.Where(f => f.Id.Equals(command.FURSLog.InvoiceId)).FirstOrDefaultAsync(cancellationToken);

        // The sequence advances only when the log carries an EOR; a log without one is still
        // stored but leaves the invoice untouched, as does a log whose invoice is not found.
        if(invoice != null && !string.IsNullOrEmpty(command.FURSLog.InvoiceEOR))
        {
            invoice.FiscalizationSequence += 1;
        }

        await dbContext.SaveChangesAsync(cancellationToken);

        return true;
    }

    public async Task<List<FURSLogDto>> GetFURSLogs(GetFURSLogQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

#if FURSLOG_OTHER_MODEL // written for another FURSLog model (IssuerTaxNumber, OrdinalNumber, StoreToken, Take); the build filters by the query's fields below
        // Projecting into a subtype lets the store filter run on the invoice's StoreToken while
        // callers receive plain FURSLogDto rows.
        var g = dbContext.FURSLog.AsNoTracking()
              .Select(s => new FURSLogWithIdAndStore
              {
                  Id = s.Id,
                  IssuerTaxNumber = s.IssuerTaxNumber,
                  ElectronicDeviceId = s.ElectronicDeviceId,
                  BuisnessPremiseId = s.BuisnessPremiseId,
                  OrdinalNumber = s.OrdinalNumber,
                  InvoiceCreatedOn = s.InvoiceCreatedOn,
                  InvoiceDateOfUpdating = s.InvoiceDateOfUpdating,
                  InvoiceUpdatedByUser = s.InvoiceUpdatedByUser,
                  InvoiceEOR = s.InvoiceEOR,
                  StoreToken = s.Invoice.StoreToken
              });

        if(!string.IsNullOrEmpty(query.StoreToken))
        {
            g = g.Where(w => w.StoreToken == query.StoreToken);
        }

        // Any non-null Orderby value yields newest ordinal first; the value itself is not
        // inspected.
        if(query.Orderby != null)
        {
            g = g.OrderByDescending(o => o.OrdinalNumber);
        }

        IQueryable<FURSLogDto> t = g;
        // Take of zero or less returns all matching rows rather than none.
        if(query.Take > 0)
        {
            t = g.Take(query.Take);
        }

        return await t.ToListAsync(cancellationToken);
#else
        var logs = dbContext.FURSLog.AsNoTracking()
            .Where(w => w.BuisnessPremiseId == query.BusinessPremiseID && w.ElectronicDeviceId == query.ElectronicDeviceID);

        if (query.Year != null)
            logs = logs.Where(w => w.InvoiceYear == query.Year);

        if (int.TryParse(query.InvoiceNumber, out var invoiceNumber))
            logs = logs.Where(w => w.InvoiceNumber == invoiceNumber);

        return Mapper.Map<List<FURSLogDto>>(await logs.ToListAsync(cancellationToken));
#endif

    }
}
#if FURSLOG_OTHER_MODEL

/// <summary>
/// File-scoped so the extra Id and StoreToken fields stay inside this service.
/// </summary>
file class FURSLogWithIdAndStore : FURSLogDto
{
    public long Id { get; init; }
    
    public string? StoreToken { get; init; }
}
#endif
