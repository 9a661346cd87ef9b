/*
 * Requests a LiveInventoryDto from the item client service using item ids, warehouse, group and
 * paging criteria. Unlike the other handlers, this one catches any exception, including
 * cancellation. It turns the exception into a failed Result that carries only the message.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Item.Queries;

public class GetItemsInventoryQuery : AuthorizedRpcBase, IRequest<Result<LiveInventoryDto>>
{
    public List<string> Ids { get; set; } = new();

    public string WarehouseId { get; set; } = string.Empty;
    public string GroupId { get; set; } = string.Empty;

    public int Skip { get; set; } = 0;

    /// <summary>
    /// Unlike the invoice queries, the default page holds 25 entries, starting at the first.
    /// </summary>
    public int Take { get; set; } = 25;

    public bool WithoutInventory { get; set; } = true;
}

public class GetItemsInventoryQueryHandler : IRequestHandler<GetItemsInventoryQuery, Result<LiveInventoryDto>>
{
    public GetItemsInventoryQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<LiveInventoryDto>> Handle(GetItemsInventoryQuery request, CancellationToken cancellationToken)
    {
        // Scope creation sits inside the try, so a missing IItemClientService registration also
        // becomes a failure result. The scope is disposed before the catch runs.
        try
        {
            using IServiceScope scope = ServiceScopeFactory.CreateScope();
            IItemClientService service = scope.ServiceProvider.GetRequiredService<IItemClientService>();
            return await Result<LiveInventoryDto>.SuccessAsync(await service.GetItemInventory(request, cancellationToken));
        }
        catch (Exception e)
        {
            return await Result<LiveInventoryDto>.FailureAsync(e.Message);
        }
    }
}
