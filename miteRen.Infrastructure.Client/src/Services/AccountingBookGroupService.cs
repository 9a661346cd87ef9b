/*
 * Reads every accounting book group row and returns it as a list of DTOs wrapped in a success
 * Result. Each call opens its own database context from the factory and disposes it once the list
 * has been built.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.AccountingBookGroup.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class AccountingBookGroupService : IAccountingBookGroupService
{
    public AccountingBookGroupService(IPosDbContextFactory dbFactory,
        IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public async Task<Result<List<AccountingBookGroupDto>>> GetAccountingBookGroups(
        GetAccountingBookGroupsQuery request,
        CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync();
        // ProjectTo folds the AutoMapper mapping into the query, so rows come back already shaped
        // as DTOs. AsNoTracking stops the context from tracking them. The list is built before the
        // context is disposed; an empty table yields a success Result with an empty list.
        var dtos = await Mapper.ProjectTo<AccountingBookGroupDto>(dbContext.AccountingBookGroups.AsNoTracking())
            .ToListAsync(cancellationToken);

        return Result<List<AccountingBookGroupDto>>.Success(dtos);
    }
}
