/*
 * Reads every VAT item with its VatRates as VatItemDto objects through a short-lived context,
 * shaped by AutoMapper's ProjectTo without tracking.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services;

public class VatItemService(IPosDbContextFactory dbFactory, IMapper mapper) : IVatItemService
{
    public IPosDbContextFactory DbFactory { get; } = dbFactory;
    public IMapper Mapper { get; } = mapper;

    public IEnumerable<VatItemDto> GetItems(GetVatItemsQuery query, CancellationToken cancellationToken = default)
    {
        using var dbContext = DbFactory.CreateDbContext();
        var items = dbContext.VatItems
            .AsNoTracking()
            .Include(v => v.VatRates)
            .ProjectTo<VatItemDto>(Mapper.ConfigurationProvider);
        // ToList runs the query before the context is disposed at method exit, because an
        // unmaterialised query would fail when enumerated.
        return items.ToList();
    }
}
