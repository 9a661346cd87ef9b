/*
 * Asks the server to change the warehouse named by code and name, and returns the bool from the
 * remote service. The command is an AuthorizedRpcBase, so the authorization pre-processor adds its
 * headers and URL before the handler runs.
 */
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands
{
    public class ChangeWarehouseCommand : AuthorizedRpcBase, IRequest<bool>
    {
        public string WarehouseCode { get; set; } = string.Empty;
        public string WarehouseName { get; set; } = string.Empty;
    }
    public class ChangeWarehouseCommandHandler : IRequestHandler<ChangeWarehouseCommand, bool>
    {
        public ChangeWarehouseCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<bool> Handle(ChangeWarehouseCommand request, CancellationToken cancellationToken)
        {
            // A new DI scope is created for each call, and IWarehouseRemoteService is resolved
            // from it. The scope is disposed when Handle returns, after the awaited
            // ChangeWarehouse call has finished.
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IWarehouseRemoteService>();
            var result = await service.ChangeWarehouse(request, cancellationToken);
            // The service's result is returned unchanged; a failed remote call shows up as an
            // exception or as false, depending on the service.
            return await Task.FromResult(result);
        }
    }
}
