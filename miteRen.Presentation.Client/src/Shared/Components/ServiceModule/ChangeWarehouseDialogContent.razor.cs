/*
 * Lets the user pick a warehouse and returns the matching WarehouseDto through GetComponentData.
 * Initialisation loads the full list into Warehouses, then asks for the warehouse of the current
 * POS device and preselects its code. ValueChanged then replaces that code as the user picks.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Queries;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.ServiceModule;

public partial class ChangeWarehouseDialogContent : ComponentBase, IComponentDataProvider
{
    /// <summary>
    /// Holds a warehouse code, not a DTO; null when the query for the current device returns no
    /// warehouse.
    /// </summary>
    private string SelectedWarehouse { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var query = new GetWarehousesQuery();
        var result = await Mediator.Send(query);
        Warehouses = result;

        // Falls back to empty IDs when no current POS device is set, so the query is still sent.
        var warehouseQuery = new GetWarehouseQuery
        {
            BusinessPremiseId = Context.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
            ElectronicDeviceID = Context.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
        };

        var warehouse = await Mediator.Send(warehouseQuery);
        SelectedWarehouse = warehouse?.Code;
    }

    private void ValueChanged(string val) 
    {
        SelectedWarehouse = val;
    }

    public async Task<object?> GetComponentData()
    {
        if (!string.IsNullOrEmpty(SelectedWarehouse))
        {
            // Matches by case-sensitive code and returns null if the code is not in the loaded
            // list.
            return await Task.FromResult(Warehouses.FirstOrDefault(f => f.Code.Equals(SelectedWarehouse)));
        }

        return null;
    }

    [Inject]
    private IPosAppContext Context { get; set; } = default!;

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    private List<WarehouseDto> Warehouses { get; set; } = new List<WarehouseDto>();
}
