/*
 * Delegates the cost-center list query to ICostCenterService in a per-call DI scope and returns
 * the service's Result as it is.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CostCenter.Queries
{
    public class GetCostCentersQuery : IRequest<Result<List<CostCenterDto>>>
    {
    }
    public class GetCostCentersQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCostCentersQuery, Result<List<CostCenterDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
        public async Task<Result<List<CostCenterDto>>> Handle(GetCostCentersQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<ICostCenterService>();
            // The service already returns a Result, so there is no try/catch: exceptions propagate
            // to the MediatR sender instead of becoming a failure Result. Task.FromResult only
            // re-wraps the completed value.
            return await Task.FromResult(await service.GetCostCenters(request, cancellationToken));
        }
    }
}
