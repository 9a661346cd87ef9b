/*
 * Declares the contract that the batch-number query handler resolves to fetch the batches for a
 * query's ItemCode.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Batch.Services
{
    public interface IBatchNumberService
    {
        Task<List<BatchDto>> GetBatchNumbers(GetBatchNumbersQuery request, CancellationToken cancellationToken = default);
    }
}
