/*
 * Returns every analytic row as a list of DTOs inside a success Result. A fresh context from the
 * factory serves each call and is disposed after the query.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Analytic.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class AnalyticService : IAnalyticService
{
    public AnalyticService(IPosDbContextFactory dbFactory,
        IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public async Task<Result<List<AnalyticDto>>> GetAnalytics(GetAnalyticsQuery request,
        CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        // The rows are projected to AnalyticDto within the query and read without tracking. No
        // filter or ordering is applied, and a failing query surfaces as an exception rather than
        // as a failed Result.
        var dtos = await Mapper.ProjectTo<AnalyticDto>(dbContext.Analytics.AsNoTracking())
            .ToListAsync(cancellationToken);

        return Result<List<AnalyticDto>>.Success(dtos);
    }
}
