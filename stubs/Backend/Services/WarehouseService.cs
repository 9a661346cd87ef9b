// Stand-in for the back end's warehouse list (Warehouse): lists the seed's warehouses and keeps the
// one each device switches to, also as the device's WarehouseCode and WarehouseName parameters.
using System.Text.Json;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class WarehouseService(Store store) : Warehouse.WarehouseBase
{
    public override async Task GetWarehouseList(WarehouseListRequest request, IServerStreamWriter<WarehouseResponse> responseStream, ServerCallContext context)
    {
        foreach (var warehouse in store.Seed.Warehouses)
            await responseStream.WriteAsync(new WarehouseResponse { Code = warehouse.Code, Name = warehouse.Name });
    }

    public override Task<ChangeWarehouseResponse> ChangeWarehouse(ChangeWarehouseRequest request, ServerCallContext context)
    {
        var key = store.RegistrationOf(context)?.ApiKey;
        var device = store.DeviceOf(context);
        var changed = store.Seed.Warehouses.Any(w => w.Code == request.WarehouseCode) && store.Change(d =>
        {
            var registration = d.Registrations.FirstOrDefault(r => r.ApiKey == key);
            if (registration == null)
                return false;
            registration.WarehouseCode = request.WarehouseCode;
            if (device != null)
            {
                SaveDeviceParameter(d, device, "WarehouseCode", request.WarehouseCode);
                SaveDeviceParameter(d, device, "WarehouseName", request.WarehouseName);
            }
            return true;
        });
        return Task.FromResult(new ChangeWarehouseResponse { Succeeded = changed });
    }

    /// <summary>
    /// Saves a parameter of the device as ParametersRpc saves one, under the Id of the seed's row for it
    /// (so the code-table download hands it in that row's place), or under an Id of the device's own.
    /// </summary>
    private void SaveDeviceParameter(StoreData data, SeedDevice device, string name, string value)
    {
        var seedRow = (store.Seed.CodeTable.ValueKind == JsonValueKind.Object && store.Seed.CodeTable.TryGetProperty("Parameter", out var rows) ? rows.EnumerateArray() : [])
            .Select(r => Json.Parse(r.GetRawText()))
            .FirstOrDefault(r => Json.Text(r, "Name") == name && Json.Text(r, "CompanyId") == device.CompanyID
                && Json.Text(r, "BuisnessPremiseId") == device.BusinessPremiseID && Json.Text(r, "ElectronicDeviceId") == device.ElectronicDeviceID);
        ParametersService.Put(data, new ParameterMessage
        {
            Id = seedRow != null ? Json.Text(seedRow, "Id") : $"{device.ServerID}-{name}", Name = name, Value = value,
            BackendCompanyId = device.CompanyID, BuisnessPremiseId = device.BusinessPremiseID, ElectronicDeviceId = device.ElectronicDeviceID,
        });
    }

    public override Task<WarehouseUseResponse> UsesWarehouses(WarehouseUseRequest request, ServerCallContext context)
        => Task.FromResult(new WarehouseUseResponse { Use = store.Seed.Warehouses.Count > 1 });
}
