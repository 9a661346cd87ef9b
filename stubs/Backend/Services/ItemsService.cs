// Stand-in for the back end's item data (Items, ItemInventory, BatchNumbersRpc, SerialNumbersRpc):
// answers from the seed's code-table items and its stock, batch and serial number lists (less the serial
// numbers the stored invoices hold sold).
using System.Text.Json;
using System.Text.Json.Nodes;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class ItemsService(Store store) : Items.ItemsBase
{
    /// <summary>The item's code-table row, whose field names the client's ItemDto shares.</summary>
    public override Task<SingleItemResponse> GetItem(SingleItemRequest request, ServerCallContext context)
    {
        var item = ItemRows(store).FirstOrDefault(i => i.GetProperty("Id").GetString() == request.Id);
        return item.ValueKind == JsonValueKind.Undefined
            ? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "Item not found."))
            : Task.FromResult(new SingleItemResponse { Item = item.GetRawText() });
    }

    public static IEnumerable<JsonElement> ItemRows(Store store)
        => store.Seed.CodeTable.ValueKind == JsonValueKind.Object && store.Seed.CodeTable.TryGetProperty("Items", out var items)
            ? items.EnumerateArray() : [];
}

public sealed class ItemInventoryService(Store store) : ItemInventory.ItemInventoryBase
{
    private List<InventoryResponse> Stock => Seed.Messages<InventoryResponse>(store.Seed.Inventory);

    /// <summary>Stock of the asked items (or all) in one warehouse (or all), a page at a time.</summary>
    public override Task<ItemInventoryResponse> GetInventory(ItemInventoryRequest request, ServerCallContext context)
    {
        var totals = Stock
            .Where(s => request.ItemId.Count == 0 || request.ItemId.Contains(s.ItemId))
            .Where(s => request.Warehouse.Length == 0 || s.WarehouseCode == request.Warehouse)
            .GroupBy(s => s.ItemId)
            .Select(g => new InventoryItem { Id = g.Key, Inventory = g.Sum(s => s.Quantity) })
            .Where(i => request.WithoutInventory || i.Inventory != 0)
            .ToList();
        var response = new ItemInventoryResponse { Total = totals.Count };
        response.InventoryItems.AddRange(totals.Skip(request.Skip).Take(request.Take > 0 ? request.Take : int.MaxValue));
        return Task.FromResult(response);
    }

    public override async Task GetItemInventoryByWarehouse(ItemInventoryByWarehouseRequest request, IServerStreamWriter<InventoryResponse> responseStream, ServerCallContext context)
    {
        foreach (var stock in Stock.Where(s => s.ItemId == request.ItemId))
        {
            var warehouse = store.Seed.Warehouses.FirstOrDefault(w => w.Code == stock.WarehouseCode);
            stock.Warehouse = new WarehouseResponse { Code = stock.WarehouseCode, Name = warehouse?.Name ?? "" };
            await responseStream.WriteAsync(stock);
        }
    }

    /// <summary>Stock per item with its name and unit; the seed gives no item weights, so they are 0.</summary>
    public override async Task GetInventoryWeights(ItemInventoryWeightsRequest request, IServerStreamWriter<ItemInventoryWeightsResponse> responseStream, ServerCallContext context)
    {
        var items = ItemsService.ItemRows(store).ToDictionary(i => i.GetProperty("Id").GetString() ?? "");
        foreach (var stock in Stock.GroupBy(s => s.ItemId))
        {
            items.TryGetValue(stock.Key, out var item);
            await responseStream.WriteAsync(new ItemInventoryWeightsResponse
            {
                ItemId = stock.Key,
                ItemName = item.ValueKind == JsonValueKind.Object && item.TryGetProperty("Name", out var name) ? name.GetString() ?? "" : "",
                Unit = item.ValueKind == JsonValueKind.Object && item.TryGetProperty("MeasurementUnit", out var unit) ? unit.GetString() ?? "" : "",
                Amount = stock.Sum(s => s.Quantity),
            });
        }
    }
}

public sealed class BatchNumbersService(Store store) : BatchNumbersRpc.BatchNumbersRpcBase
{
    public override async Task GetBatchNumbers(BatchNumbersRequest request, IServerStreamWriter<BatchNumberResponse> responseStream, ServerCallContext context)
    {
        foreach (var batch in Seed.Messages<BatchNumberResponse>(store.Seed.Batches).Where(b => b.ItemCode == request.ItemCode))
            await responseStream.WriteAsync(batch);
    }
}

public sealed class SerialNumbersService(Store store) : SerialNumbersRpc.SerialNumbersRpcBase
{
    /// <summary>The seed's serial numbers of the item, less those sold: the ones the stored invoices carry with a net
    /// quantity above 0 (a sale +1, its storno or return -1), counted as the client's offline lookup counts them.</summary>
    public override async Task GetSerialNumbers(SerialNumbersRequest request, IServerStreamWriter<SerialNumberResponse> responseStream, ServerCallContext context)
    {
        var sold = Sold();
        foreach (var serial in Seed.Messages<SerialNumberResponse>(store.Seed.SerialNumbers).Where(s => s.ItemCode == request.ItemCode && !sold.Contains(s.Value)))
            await responseStream.WriteAsync(serial);
    }

    /// <summary>Serial numbers whose lines' quantities sum above 0 over the stored invoices of every synchronization
    /// status but Ansent (11); matched case-sensitively.</summary>
    private HashSet<string> Sold() => store.Read(d => d.Invoices.Select(Json.Parse).ToList())
        .Where(i => Json.Int(i, "SynchronizationStatus") != 11)
        .SelectMany(i => (i["Items"] as JsonArray ?? []).OfType<JsonObject>())
        .Where(line => Json.Text(line, "SerialNumber") != "")
        .GroupBy(line => Json.Text(line, "SerialNumber"), StringComparer.Ordinal)
        .Where(g => g.Sum(line => Json.Decimal(line, "Quantity")) > 0)
        .Select(g => g.Key)
        .ToHashSet(StringComparer.Ordinal);
}
