/*
 * Asks the server whether warehouses are in use and returns the answer in a successful Result. The
 * handler resolves IWarehouseRemoteService from a new DI scope for each call and passes the
 * authorized query, with the pre-processor's headers and URL, to UsesWarehouses.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands
{
	public class GetWarehouseUseQuery : AuthorizedRpcBase, IRequest<Result<bool>>
	{
	}
	public class GetWarehouseUseQueryHandler : IRequestHandler<GetWarehouseUseQuery, Result<bool>>
	{
		public GetWarehouseUseQueryHandler(IServiceScopeFactory serviceScopeFactory)
		{
			ServiceScopeFactory = serviceScopeFactory;
		}

		public IServiceScopeFactory ServiceScopeFactory { get; }

		public async Task<Result<bool>> Handle(GetWarehouseUseQuery request, CancellationToken cancellationToken)
		{
			// The scope lives until Handle returns, which covers the awaited remote call.
			using var scope = ServiceScopeFactory.CreateScope();
			var service = scope.ServiceProvider.GetRequiredService<IWarehouseRemoteService>();
			var items = await service.UsesWarehouses(request, cancellationToken);
			// The Result is always marked successful here; a remote failure can only show up as an
			// exception thrown by UsesWarehouses.
			return await Result<bool>.SuccessAsync(items);
		}
	}
}
