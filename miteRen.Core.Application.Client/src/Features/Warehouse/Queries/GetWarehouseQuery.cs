/*
 * Looks up a warehouse by business premise and electronic device id through IWarehouseService
 * resolved in a fresh async scope. Unlike the neighbouring handlers, it returns the WarehouseDto
 * directly rather than a Result, and has no catch, so service exceptions propagate to the MediatR
 * caller.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.Warehouse.Queries
{
    public class GetWarehouseQuery : IRequest<WarehouseDto>
    {
        public string BusinessPremiseId { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;
    }

    public class GetWarehouseQueryHandler : IRequestHandler<GetWarehouseQuery, WarehouseDto>
    {
        public GetWarehouseQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<WarehouseDto> Handle(GetWarehouseQuery request, CancellationToken cancellationToken)
        {
            var scope = ServiceScopeFactory.CreateAsyncScope();
            try
            {
                var service = scope.ServiceProvider.GetRequiredService<IWarehouseService>();
                return await service.GetWarehouse(request, cancellationToken);
            }
            finally
            {
                // Runs only after the awaited call completes, so the warehouse is fully fetched
                // before the scope and its services are disposed. A thrown exception still
                // propagates after disposal.
                await scope.DisposeAsync();
            }
        }
    }
}
