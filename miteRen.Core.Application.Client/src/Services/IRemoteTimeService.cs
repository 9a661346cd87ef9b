/*
 * Fetches the admin time for a query, wrapped in a Result so the outcome comes back alongside the
 * DateTime.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Time.Queries;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IRemoteTimeService
    {
        Task<Result<DateTime>> GetAdminTime(GetAdminTimeQuery query, CancellationToken cancellationToken= default);
    }
}
