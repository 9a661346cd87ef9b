/*
 * Wraps the item inventory gRPC service for the client. Each method gets a client from the base
 * class prepared for its query, maps the query to a protobuf request with AutoMapper, calls the
 * server and maps the reply back to DTOs. The single-item lookup awaits one reply. The warehouse
 * and weight lookups read server streams and yield each mapped item as it arrives.
 */
using AutoMapper;
using Grpc.Core;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using miteRen.Core.Application.Client.Features.RPC;

namespace miteRen.Infrastructure.Client.Services
{
    public class InventoryClientService : BaseRpcClient<ItemInventory.ItemInventoryClient>, IInventoryClientService
    {

        public InventoryClientService(IMapper mapper, GrpcChannelProvider channelProvider, Common.Interfaces.IVersionService versionService) : base(channelProvider, versionService)
        {
            // The mapper is used in both directions on every call, query to request and reply to
            // DTO, so maps for both directions have to be configured or the call throws.
            Mapper = mapper;
        }

        public IMapper Mapper { get; }

        public async Task<LiveInventoryDto> GetItemInventory(GetItemsInventoryQuery query, CancellationToken cancellationToken = default)
        {
            // PrepareClient is called for each request with the query itself, and the client is
            // held only in a local, never kept on the service.
            var _itemInventoryClient = PrepareClient(query);

            var request = Mapper.Map<ItemInventoryRequest>(query);
            // The token goes to the gRPC call itself, so cancelling it ends the call with an
            // RpcException instead of returning a partial reply.
            var response = await _itemInventoryClient.GetInventoryAsync(request, cancellationToken: cancellationToken);
            return Mapper.Map<LiveInventoryDto>(response);
        }

        /// <summary>
        /// Results are yielded as they arrive from the server stream; disposing the enumerator
        /// early stops reading and disposes the call.
        /// </summary>
        public async IAsyncEnumerable<InventoryDto> GetItemInventoryByWarehouse(GetItemInventoryByWarehouseQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var _itemInventoryClient = PrepareClient(query);
            var request = Mapper.Map<ItemInventoryByWarehouseRequest>(query);

            using var streamingCall = _itemInventoryClient.GetItemInventoryByWarehouse(request, cancellationToken: cancellationToken);
            // MoveNext gets no token here; cancellation reaches the stream through the token
            // attached to the call when it was created.
            while (await streamingCall.ResponseStream.MoveNext())
            {
                var protoResponse = streamingCall.ResponseStream.Current;
                var mappedResponse = Mapper.Map<InventoryDto>(protoResponse);

                // A DateChanged equal to DateTime.MinValue is treated as no date and set to null,
                // so consumers see a missing change date instead of year 1.
                if (mappedResponse.DateChanged == DateTime.MinValue)
                {
                    mappedResponse.DateChanged = null;
                }

                yield return mappedResponse;
            }
        }

        public async IAsyncEnumerable<InventoryWeightDto> GetInventoryWeights(GetInventoryWeightsQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var _itemInventoryClient = PrepareClient(query);
            var request = Mapper.Map<ItemInventoryWeightsRequest>(query);

            using var streamingCall = _itemInventoryClient.GetInventoryWeights(request, cancellationToken: cancellationToken);
            while (await streamingCall.ResponseStream.MoveNext())
            {
                var protoResponse = streamingCall.ResponseStream.Current;
                // Weights are passed on exactly as mapped, without the date clean-up done for the
                // warehouse stream.
                var mappedResponse = Mapper.Map<InventoryWeightDto>(protoResponse);
                yield return mappedResponse;
            }
        }
    }
}
