/*
 * Returns the batches for an item code, asking the server through MediatR first and reading the
 * local EF Core database only when the server is unreachable. A database context is created before
 * the attempt and disposed in a finally block, so it is released on both paths and when an
 * exception propagates. The local read projects each batch together with its legal person's name
 * in one query, then maps the rows with AutoMapper.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using miteRen.Core.Application.Client.Features.Batch.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Grpc.Core;
using miteRen.Core.Domain.Client.Exceptions;

namespace miteRen.Infrastructure.Client.Services
{
    public class BatchNumberService : IBatchNumberService
    {
        private readonly IPosDbContextFactory _dbFactory;
        private readonly IMapper _mapper;
        private readonly IMediator _mediator;

        public BatchNumberService(IPosDbContextFactory dbFactory, IMapper mapper, IMediator mediator)
        {
            _dbFactory = dbFactory;
            _mapper = mapper;
            _mediator = mediator;
        }

        /// <summary>
        /// Tries the server first and reads the local database only when the server can't be
        /// reached (HttpRequestException, a failed login before the call or an unavailable gRPC
        /// server); other exceptions, including cancellation, propagate. The result is never null.
        /// </summary>
        public async Task<List<BatchDto>> GetBatchNumbers(GetBatchNumbersQuery request, CancellationToken cancellationToken = default)
        {
            // Both paths overwrite this value; the empty list is only the starting value.
            var batches = new List<BatchDto>();
            
            // DB context for the local fallback
            var db = await _dbFactory.CreateDbContextAsync(cancellationToken);
            try
            {
                // The local query is mapped into a separate remote query type before it is sent
                // through the mediator.
                var remoteRequest = _mapper.Map<GetRemoteBatchNumbersQuery>(request);
                batches = await _mediator.Send(remoteRequest, cancellationToken);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is NoInternetAccessException || ex is RpcException { StatusCode: StatusCode.Unavailable })
            {
                // The same context and cancellation token are reused for the fallback, so no
                // second context is created.
                batches = await GetLocalBatchNumbersAsync(db, request, cancellationToken);
            }
            finally
            {
                // The context is created even when the remote call succeeds, so it has to be
                // disposed on every path.
                await db.DisposeAsync();
            }

            return batches;
        }

        /// <summary>
        /// Matches ItemCode exactly. No tracking is used because the rows are only read and then
        /// mapped.
        /// </summary>
        private async Task<List<BatchDto>> GetLocalBatchNumbersAsync(PosDbContext db, GetBatchNumbersQuery request, CancellationToken ct)
        {
            // Query batches with LegalPerson names in a single pass from DB
            var batchesWithNames = await db.Batches
                .AsNoTracking()
                .Where(f => f.ItemCode == request.ItemCode)
                .Select(f => new
                {
                    Batch = f,
                    LegalPersonName = f.LegalPerson != null ? f.LegalPerson.Name : null
                })
                .ToListAsync(ct);
                
            // The capacity is set in advance because each row becomes exactly one DTO.
            var result = new List<BatchDto>(batchesWithNames.Count);
            foreach (var item in batchesWithNames)
            {
                var dto = _mapper.Map<BatchDto>(item.Batch);
                // A batch with no legal person gets an empty string, so callers never see a null
                // name.
                dto.LegalPersonName = item.LegalPersonName ?? string.Empty;
                result.Add(dto);
            }

            return result;
        }
    }
}
