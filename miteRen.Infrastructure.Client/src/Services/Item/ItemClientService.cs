/*
 * Fetches one item from the server over gRPC and turns its JSON payload into an item DTO, with the
 * client taken from the base RPC client.
 */
using System.Text.Json;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Services.Item;

public class ItemClientService(GrpcChannelProvider channelProvider, IVersionService versionService)
    : BaseRpcClient<Items.ItemsClient>(channelProvider, versionService), IItemClientService
{
    public async Task<ItemDto?> GetItem(GetItemQuery query,
        CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var res = await client.GetItemAsync(new SingleItemRequest
        {
            Id = query.ItemCode,
        }, cancellationToken: cancellationToken);
        // The response carries the item as JSON text in its Item field, deserialized with default
        // System.Text.Json options; a null response gives null.
        return res != null ? JsonSerializer.Deserialize<ItemDto>(res.Item) : null;
    }
}
