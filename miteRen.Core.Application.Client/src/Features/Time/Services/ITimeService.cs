/*
 * Asks for the server time and returns the DateTime wrapped in a Result rather than bare.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Time.Queries;

namespace miteRen.Core.Application.Client.Features.Time.Services;

public interface ITimeService
{
    Task<Result<DateTime>> GetServerTime(CheckTimeQuery query, CancellationToken cancellationToken = default);
}
