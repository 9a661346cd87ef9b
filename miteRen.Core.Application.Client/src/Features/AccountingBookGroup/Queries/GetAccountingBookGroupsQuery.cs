/*
 * Handles the request for every accounting book group by passing it to
 * IAccountingBookGroupService. Each Handle call opens its own dependency-injection scope, resolves
 * the service from it and awaits the service's Result. That Result is passed back unchanged, and
 * the scope is disposed when Handle returns.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.AccountingBookGroup.Queries
{
    /// <summary>
    /// Carries no fields, so the service receives nothing to filter on.
    /// </summary>
    public class GetAccountingBookGroupsQuery : IRequest<Result<List<AccountingBookGroupDto>>>
    {
    }

    public class GetAccountingBookGroupQueryHandler : IRequestHandler<GetAccountingBookGroupsQuery, Result<List<AccountingBookGroupDto>>>
    {
        public GetAccountingBookGroupQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<List<AccountingBookGroupDto>>> Handle(GetAccountingBookGroupsQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IAccountingBookGroupService>();
            // Service exceptions are not caught here and reach the caller of Handle.
            return await Task.FromResult(await service.GetAccountingBookGroups(request, cancellationToken));
        }
    }
}
