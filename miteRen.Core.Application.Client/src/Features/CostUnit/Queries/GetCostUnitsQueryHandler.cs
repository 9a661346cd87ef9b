/*
 * Handles GetCostUnitsQuery by resolving ICostUnitService in a fresh DI scope and passing the
 * service's Result straight back.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CostUnit.Queries
{
    public class GetCostUnitsQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCostUnitsQuery, Result<List<CostUnitDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
        public async Task<Result<List<CostUnitDto>>> Handle(GetCostUnitsQuery request, CancellationToken cancellationToken)
        {
            // Disposed when Handle returns, after the awaited list is complete.
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<ICostUnitService>();
            // Exceptions are not caught here, so they reach the sender instead of a failure
            // Result.
            return await Task.FromResult(await service.GetCostUnits(request, cancellationToken));
        }
    }
}
