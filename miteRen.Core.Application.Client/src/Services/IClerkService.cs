/*
 * Fetches clerks for a query as a list wrapped in a Result; callers inspect the Result before
 * using the data.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Clerk.Queries;

namespace miteRen.Core.Application.Client.Services
{
    public interface IClerkService
    {
        Task<Result<List<ClerkDto>>> GetClerks(GetClerksQuery request, CancellationToken cancellationToken = default);
    }
}
