using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Models;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.LegalPersons.Queries;
/// <summary>
/// Ids and WarehouseId default to empty, so the service always receives non-null values.
/// </summary>
public class GetLocalItemInventoryQuery : IRequest<Result<List<InventoryDto>>>
{
    public List<string> Ids { get; set; } = [];
    public string WarehouseId { get; set; } = "";
}

/// <summary>
/// Handles the <see cref="GetLocalItemInventoryQuery"/> by executing the GetInventory query
/// using dependency injection and service scopes.
/// </summary>
/// <remarks>
/// This handler manages the creation of a new service scope for each invocation,
/// ensuring proper disposal of scoped services. It retrieves the required services,
/// executes the query, and returns a <see cref="Result{List{InventoryDto}}"/> containing the list of inventory items.
/// </remarks>
public class GetLocalItemInventoryQueryHandler : IRequestHandler<GetLocalItemInventoryQuery, Result<List<InventoryDto>>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GetLocalItemInventoryQueryHandler"/> class.
    /// </summary>
    /// <param name="serviceScopeFactory">Factory for creating service scopes.</param>
    public GetLocalItemInventoryQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// Gets the service scope factory used to create scoped services.
    /// </summary>
    public IServiceScopeFactory ServiceScopeFactory { get; }

    /// <summary>
    /// Handles the execution of the <see cref="GetLocalItemInventoryQuery"/> request.
    /// Retrieves the required services from a new service scope, executes the GetInventory operation,
    /// and returns the result.
    /// </summary>
    /// <param name="request">The query request parameters.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>
    /// A task representing the asynchronous operation, containing a <see cref="Result{List{InventoryDto}}"/>.
    /// </returns>
    public async Task<Result<List<InventoryDto>>> Handle(GetLocalItemInventoryQuery request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInventoryService>();

        var items = await service.GetInventory(request, cancellationToken);
        // The items are returned as a success even when the list is empty.
        return await Result<List<InventoryDto>>.SuccessAsync(items);
    }
}
