/*
 * Reads cashiers from the point-of-sale database, and each call opens its own context from the
 * factory and disposes it when done. GetCashier narrows the cashier set by whichever of id,
 * password, RFID and PIN are supplied and maps the first match. GetItems streams every cashier,
 * projected directly into DTOs.
 */
using AutoMapper;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Extensions;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services;

public class CashierService : ICashierService
{
	public CashierService(IPosDbContextFactory dbFactory , IMapper mapper)
	{

		DbFactory = dbFactory;
		Mapper = mapper;
	}
	public IPosDbContextFactory DbFactory { get; }
	public IMapper Mapper { get; }

    public async Task<CashierDto?> GetCashier(GetCashierQuery query, CancellationToken cancellationToken = default)
    {
        // With no filter set, the query would return an arbitrary first row of the whole table, so
        // the method returns null before touching the database.
        if (!query.AnyFilter())
            return null;

        await using PosDbContext dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        IQueryable<Core.Domain.Client.Entities.Cashier> q = dbContext.Cashiers.AsNoTracking();
        // Each supplied value adds another Where, so all given values must match on the same row;
        // Rfid and Pin together need both to be equal.
        if (query.Id != null) q = q.Where(x => x.Id == query.Id);
        if (query.Password != null) q = q.Where(x => x.Password == query.Password);
        if (query.Rfid != null) q = q.Where(x => x.Rfid == query.Rfid);
        if (query.Pin != null) q = q.Where(x => x.Pin == query.Pin);

        var entity = await q.FirstOrDefaultAsync(cancellationToken);
        return entity == null ? null : Mapper.Map<CashierDto>(entity);
    }

    public async IAsyncEnumerable<CashierDto> GetItems(
        GetCashiersQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        await using PosDbContext dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        IQueryable<Core.Domain.Client.Entities.Cashier> q = dbContext.Cashiers.AsNoTracking();

        // ProjectTo builds the select from the mapping, so rows arrive as DTOs without tracked
        // entities. The context stays open until enumeration finishes, because it is disposed only
        // when the iterator ends.
        var items = Mapper.ProjectTo<CashierDto>(q).AsAsyncEnumerable();

        await foreach (var cashier in items.WithCancellation(cancellationToken).ConfigureAwait(false))
        {
            yield return cashier;
        }
    }
}
