/*
 * Gathers batch numbers for an item from IRemoteBatchNumberService, which yields them as an async
 * stream. The query also carries the AuthorizedRpcBase members, and the handler drains the whole
 * stream into a list before it returns.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.Batch.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Batch.Queries
{
    public class GetRemoteBatchNumbersQuery : AuthorizedRpcBase, IRequest<List<BatchDto>>
    {
        public string ItemCode { get; set; } = string.Empty;
    }

    public class GetRemoteBatchNumbersQueryHandler : IRequestHandler<GetRemoteBatchNumbersQuery, List<BatchDto>>
    {
        public GetRemoteBatchNumbersQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<List<BatchDto>> Handle(GetRemoteBatchNumbersQuery request, CancellationToken cancellationToken)
        {

            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IRemoteBatchNumberService>();
            List<BatchDto> result = new List<BatchDto>();
            // The stream is read to the end inside the using scope; returning the enumerable
            // instead would let the scope, and the services it resolved, be disposed before
            // enumeration.
            await foreach (BatchDto batchNumber in service.GetBatchNumbers(request, cancellationToken))
            {
                result.Add(batchNumber);
            }

            return await Task.FromResult(result);
        }
    }
}
