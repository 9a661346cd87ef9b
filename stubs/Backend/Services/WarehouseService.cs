// Stand-in for the back end's warehouse list (Warehouse): lists the seed's warehouses and keeps the
// one each device switches to.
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
        var changed = store.Seed.Warehouses.Any(w => w.Code == request.WarehouseCode) && store.Change(d =>
        {
            var registration = d.Registrations.FirstOrDefault(r => r.ApiKey == key);
            if (registration == null)
                return false;
            registration.WarehouseCode = request.WarehouseCode;
            return true;
        });
        return Task.FromResult(new ChangeWarehouseResponse { Succeeded = changed });
    }

    public override Task<WarehouseUseResponse> UsesWarehouses(WarehouseUseRequest request, ServerCallContext context)
        => Task.FromResult(new WarehouseUseResponse { Use = store.Seed.Warehouses.Count > 1 });
}
