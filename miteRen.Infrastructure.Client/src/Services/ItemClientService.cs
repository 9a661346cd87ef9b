/*
 * Wraps two gRPC clients for item data: the inherited inventory client and a second items client
 * built from the same channel provider and version service. Each call first prepares its client
 * with the query, maps the query to a request with AutoMapper, and maps the reply back to a DTO.
 * The warehouse and weight calls read server streams and yield results one at a time as async
 * enumerables, so callers can process rows before the stream ends.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Interfaces;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Services;

public class ItemClientService : BaseRpcClient<ItemInventory.ItemInventoryClient>, IItemClientService
{
    public IMapper Mapper { get; }

    public ItemClientService(
        IMapper mapper, 
        miteRen.gRPC.Client.GrpcChannelProvider channelProvider,
        IVersionService versionService)
        : base(channelProvider, versionService)
    {
        Mapper = mapper;
        // Built from the same channel provider and version service as the inherited client, so
        // both clients are set up from the same sources.
        ItemsRpc = new(channelProvider, versionService);
    }

    /// <summary>
    /// The article service is a second gRPC client on the same channel (GetItem came from the
    /// Services/Item twin of this class).
    /// </summary>
    private BaseRpcClient<Items.ItemsClient> ItemsRpc { get; }

    public async Task<ItemDto?> GetItem(GetItemQuery query, CancellationToken cancellationToken = default)
    {
        // GetItem goes through the items client rather than the inherited inventory client, but
        // the query still drives client preparation.
        var client = ItemsRpc.PrepareClient(query);
        var res = await client.GetItemAsync(new SingleItemRequest
        {
            Id = query.ItemCode,
        }, cancellationToken: cancellationToken);
        // The reply holds the item as a JSON string in Item, which is deserialized into ItemDto; a
        // null reply gives null instead of throwing.
        return res != null ? System.Text.Json.JsonSerializer.Deserialize<ItemDto>(res.Item) : null;
    }


    public async Task<LiveInventoryDto> GetItemInventory(GetItemsInventoryQuery query, CancellationToken cancellationToken = default)
    {

        var client = PrepareClient(query);
        var request = Mapper.Map<ItemInventoryRequest>(query);
        var response = await client.GetInventoryAsync(request, cancellationToken: cancellationToken);
        return Mapper.Map<LiveInventoryDto>(response);
    }

    /// <summary>
    /// EnumeratorCancellation lets a token passed through WithCancellation reach this parameter, so
    /// cancelling also ends the MoveNext wait.
    /// </summary>
    public async IAsyncEnumerable<InventoryDto> GetItemInventoryByWarehouse(GetItemInventoryByWarehouseQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<ItemInventoryByWarehouseRequest>(query);
        // The using keeps the server stream open across the loop and disposes it when enumeration
        // finishes or the consumer stops early.
        using var response = client.GetItemInventoryByWarehouse(request, cancellationToken: cancellationToken);

        while (await response.ResponseStream.MoveNext(cancellationToken))
        {
            var current = response.ResponseStream.Current;
            var mapped = Mapper.Map<InventoryDto>(current);
            // A mapped date equal to DateTime.MinValue is treated as unset and replaced with null,
            // so consumers see no date instead of 0001-01-01.
            if (mapped.DateChanged == DateTime.MinValue)
                mapped.DateChanged = null;
                
            yield return mapped;
        }
    }
    
    public async IAsyncEnumerable<InventoryWeightDto> GetInventoryWeights(GetInventoryWeightsQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<ItemInventoryWeightsRequest>(query);
        using var response = client.GetInventoryWeights(request, cancellationToken: cancellationToken);

        // Follows the same streaming pattern as the warehouse call, but without the date fix-up.
        while (await response.ResponseStream.MoveNext(cancellationToken))
        {
            var current = response.ResponseStream.Current;
            var mapped = Mapper.Map<InventoryWeightDto>(current);
                
            yield return mapped;
        }
    }
}
