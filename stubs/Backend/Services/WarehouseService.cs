// Stand-in for the back end's warehouse list (Warehouse): lists the seed's warehouses and keeps the
// one each device switches to, also as the device's WarehouseCode and WarehouseName parameters.
using System.Text.Json;
using Google.Protobuf;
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
        static string? Text(JsonElement row, string property) => row.TryGetProperty(property, out var v) ? v.GetString() : null;
        var id = (store.Seed.CodeTable.ValueKind == JsonValueKind.Object && store.Seed.CodeTable.TryGetProperty("Parameter", out var rows)
                ? rows.EnumerateArray().Where(r => Text(r, "Name") == name && Text(r, "CompanyId") == device.CompanyID
                    && Text(r, "BuisnessPremiseId") == device.BusinessPremiseID && Text(r, "ElectronicDeviceId") == device.ElectronicDeviceID)
                    .Select(r => Text(r, "Id")).FirstOrDefault()
                : null) ?? $"{device.ServerID}-{name}";
        data.Parameters.RemoveAll(p => ParameterMessage.Parser.ParseJson(p).Id == id);
        data.Parameters.Add(JsonFormatter.Default.Format(new ParameterMessage
        {
            Id = id, Name = name, Value = value, BackendCompanyId = device.CompanyID,
            BuisnessPremiseId = device.BusinessPremiseID, ElectronicDeviceId = device.ElectronicDeviceID,
        }));
    }

    public override Task<WarehouseUseResponse> UsesWarehouses(WarehouseUseRequest request, ServerCallContext context)
        => Task.FromResult(new WarehouseUseResponse { Use = store.Seed.Warehouses.Count > 1 });
}
