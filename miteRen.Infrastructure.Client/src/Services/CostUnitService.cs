/*
 * Returns every cost unit as a DTO inside a successful Result. Each call opens its own database
 * context, reads without change tracking, and disposes the context afterwards.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CostUnit.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class CostUnitService : ICostUnitService
{
    public CostUnitService(IPosDbContextFactory dbFactory, IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public async Task<Result<List<CostUnitDto>>> GetCostUnits(GetCostUnitsQuery request, CancellationToken cancellationToken = default)
    {
        // A new context per call is disposed at method exit, so parallel calls each get a separate
        // instance.
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The projection is translated into the query. The request argument is not used, so the
        // whole table is returned, and no rows give an empty successful list.
        return Result<List<CostUnitDto>>.Success(await dbContext.CostUnits
            .AsNoTracking()
            .ProjectTo<CostUnitDto>(Mapper.ConfigurationProvider)
            .ToListAsync(cancellationToken));
    }
}
