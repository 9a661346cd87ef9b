/*
 * Fetches accounting book groups for a query; the list comes wrapped in a Result, so callers check
 * its outcome before reading the list.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.AccountingBookGroup.Queries;

namespace miteRen.Core.Application.Client.Services
{
    public interface IAccountingBookGroupService
    {
        Task<Result<List<AccountingBookGroupDto>>> GetAccountingBookGroups(GetAccountingBookGroupsQuery request, CancellationToken cancellationToken = default);
    }
}
