/*
 * Pairs a parameterless price-segment request with its handler. The handler resolves
 * IPricelistService in a new DI scope and returns the service's IAsyncEnumerable of
 * PriceSegmentDto without reading any element from it.
 */
using miteRen.Common.DTOs;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetPriceSegmentsQuery : IRequest<IAsyncEnumerable<PriceSegmentDto>>
    {
    }

    public class GetPriceSegmentsQueryHandler : IRequestHandler<GetPriceSegmentsQuery, IAsyncEnumerable<PriceSegmentDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetPriceSegmentsQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<IAsyncEnumerable<PriceSegmentDto>> Handle(GetPriceSegmentsQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IPricelistService>();
            // There is no try/catch, so an error thrown while resolving the service or calling
            // GetPriceSegments propagates out of Handle instead of becoming a Result.
            var result = service.GetPriceSegments(request, cancellationToken);

            // Awaiting an already completed task gives the async method an await; it does not
            // delay or change the result.
            await Task.CompletedTask;

            return result;
        }
    }
}
