/*
 * Resolves IInventoryService from a new async DI scope, passes it the GetLocalItemInventoryQuery
 * with the cancellation token, and wraps the returned inventory list in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.ActivityCodes;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Services;
using System.Text.Json;

namespace miteRen.Core.Application.Client.Features.Inventory.Queries;

public class GetLocalItemInventoryQueryHandler : IRequestHandler<GetLocalItemInventoryQuery, Result<List<InventoryDto>>>
{
    public GetLocalItemInventoryQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }


    public async Task<Result<List<InventoryDto>>> Handle(GetLocalItemInventoryQuery request, CancellationToken cancellationToken)
    {
        await using var scope = ServiceScopeFactory.CreateAsyncScope();

        // There is no try/catch here. Any exception from resolving or calling the service
        // propagates to the mediator caller instead of becoming a failed Result.
        var results = await scope.ServiceProvider.GetRequiredService<IInventoryService>().GetInventory(request, cancellationToken);


        return Result<List<InventoryDto>>.Success(results);
    }
}
