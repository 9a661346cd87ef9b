/*
 * Streams serial numbers for a remote query as an async sequence; the cancellation token has no
 * default and must be passed.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;

namespace miteRen.Core.Application.Client.Features.SerialNumber.Services;

public interface IRemoteSerialNumberService
{
    IAsyncEnumerable<SerialNumberDto> GetSerialNumbers(GetRemoteSerialNumbersQuery query,
        CancellationToken cancellationToken);
}
