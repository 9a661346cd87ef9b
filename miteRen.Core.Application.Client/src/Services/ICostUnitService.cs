/*
 * Fetches cost units for a query as a list wrapped in a Result; the cancellation token may be
 * omitted.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CostUnit.Queries;

namespace miteRen.Core.Application.Client.Services
{
    public interface ICostUnitService
    {
        Task<Result<List<CostUnitDto>>> GetCostUnits(GetCostUnitsQuery request, CancellationToken cancellationToken = default);
    }
}
