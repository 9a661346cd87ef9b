/*
 * Fetches analytics for a query as a list wrapped in a Result; the cancellation token may be
 * omitted.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Analytic.Queries;

namespace miteRen.Core.Application.Client.Services
{
    public interface IAnalyticService 
    {
        Task<Result<List<AnalyticDto>>> GetAnalytics(GetAnalyticsQuery request, CancellationToken cancellationToken = default);
    }
}
