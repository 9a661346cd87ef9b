/*
 * Reads every row of the Texts table as TextDto objects through a short-lived database context.
 * AutoMapper's ProjectTo shapes the rows inside the query, and nothing is tracked or filtered.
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

public class TextService(IPosDbContextFactory dbFactory, IMapper mapper) : ITextService
{
    public IPosDbContextFactory DbFactory { get; } = dbFactory;
    public IMapper Mapper { get; } = mapper;

    public IEnumerable<TextDto> GetItems(GetTextsQuery query, CancellationToken cancellationToken = default)
    {
        using var dbContext = DbFactory.CreateDbContext();
        var items = dbContext.Texts
            .AsNoTracking()
            .ProjectTo<TextDto>(Mapper.ConfigurationProvider);
        // Materialising here is required because the context is disposed when the method returns,
        // so a deferred query would fail on enumeration.
        return items.ToList();
    }
}
