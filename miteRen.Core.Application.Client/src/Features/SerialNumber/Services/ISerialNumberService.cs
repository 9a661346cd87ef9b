/*
 * Returns serial numbers for a query as one complete list, not a stream; the cancellation token
 * has no default.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;

namespace miteRen.Core.Application.Client.Features.SerialNumber.Services
{
    public interface ISerialNumberService
    {
        public Task<List<SerialNumberDto>> GetSerialNumbers(GetSerialNumbersQuery request, CancellationToken cancellationToken);
    }
}
