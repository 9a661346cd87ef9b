/*
 * Fetches cost centers for a query as a list wrapped in a Result; the cancellation token may be
 * omitted.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CostCenter.Queries;

namespace miteRen.Core.Application.Client.Services
{
    public interface ICostCenterService
    {
        Task<Result<List<CostCenterDto>>> GetCostCenters(GetCostCentersQuery request, CancellationToken cancellationToken = default);
    }
}
