/*
 * Exposes batch numbers for a query as an asynchronous stream, which callers consume with await
 * foreach, with optional cancellation.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.Batch.Services
{
    public interface IRemoteBatchNumberService
    {
        IAsyncEnumerable<BatchDto> GetBatchNumbers(GetRemoteBatchNumbersQuery query,
            CancellationToken cancellationToken = default);
    }
}
