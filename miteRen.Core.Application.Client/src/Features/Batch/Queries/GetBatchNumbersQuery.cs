/*
 * Returns the batch numbers for one item by passing the query, with its ItemCode, to
 * IBatchNumberService inside a scope created for each call. The plain list is returned without a
 * Result wrapper, so failures surface as exceptions.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.Batch.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Batch.Queries
{
    public class GetBatchNumbersQuery : IRequest<List<BatchDto>>
    {
        /// <summary>
        /// Defaults to empty rather than null; the handler passes it on without checking it.
        /// </summary>
        public string ItemCode { get; set; } = string.Empty;
    }

    public class GetBatchNumbersQueryHandler : IRequestHandler<GetBatchNumbersQuery, List<BatchDto>>
    {

        public GetBatchNumbersQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<List<BatchDto>> Handle(GetBatchNumbersQuery request, CancellationToken cancellationToken)
        {

            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IBatchNumberService>();
            return await Task.FromResult(await service.GetBatchNumbers(request, cancellationToken));
        }
    }
}
