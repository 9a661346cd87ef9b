/*
 * Returns every cost center as a DTO inside a successful Result. Each call opens its own database
 * context, reads without change tracking, and disposes the context when done.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CostCenter.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class CostCenterService : ICostCenterService
{
    public CostCenterService(IPosDbContextFactory dbFactory, IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public async Task<Result<List<CostCenterDto>>> GetCostCenters(GetCostCentersQuery request, CancellationToken cancellationToken = default)
    {
        // The context is created per call and disposed when the method returns, so concurrent
        // calls never share one.
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // ProjectTo builds the DTO mapping into the query itself. The request argument is never
        // read, so no filter applies, and an empty table still gives a successful empty list.
        return Result<List<CostCenterDto>>.Success(await dbContext.CostCenters
            .AsNoTracking()
            .ProjectTo<CostCenterDto>(Mapper.ConfigurationProvider)
            .ToListAsync(cancellationToken));
    }
}
