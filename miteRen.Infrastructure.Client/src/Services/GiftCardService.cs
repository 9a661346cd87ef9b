/*
 * Wraps the generated gift card gRPC client and carries gift cards across the wire as JSON strings
 * rather than as typed proto fields. Each call first gets a client from the base class's
 * PrepareClient and then builds a request message from the query or command. A lookup streams its
 * results back as an async sequence. A sale is a single unary call that is reduced to its success
 * flag.
 */
using Grpc.Core;
using System.Runtime.CompilerServices;
using System.Text.Json;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.GiftCard.Commands;
using miteRen.Core.Application.Client.Features.GiftCard.Queries;
using miteRen.Core.Application.Client.Features.GiftCard.Services;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using miteRen.gRPC.Protos.GiftCards;
using static miteRen.gRPC.Protos.GiftCards.GiftCards;

namespace miteRen.Infrastructure.Client.Services;

public class GiftCardService: BaseRpcClient<GiftCardsClient>, IGiftCardService
{
    public GiftCardService(GrpcChannelProvider channelProvider, IVersionService versionService) : base(channelProvider, versionService)
    {
    }

    /// <summary>
    /// Async iterator, so the RPC is only started when the caller begins enumerating. Each streamed
    /// message holds one JSON-serialized gift card, which is turned back into a GiftCardDto.
    /// </summary>
    public async IAsyncEnumerable<GiftCardDto> GetGiftCard(GetGiftCardQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);

        var giftCardRequest = new GiftCardRequest()
        {
            CardNumber = query.CardNumber,
            LegalPersonId = query.LegalPerson
        };

        // The caller's token is attached to the call itself, so cancelling it ends the stream read
        // below. Disposal runs when enumeration finishes or is abandoned.
        using var call = client.GetGiftCard(giftCardRequest, cancellationToken: cancellationToken);

        while (await call.ResponseStream.MoveNext())
        {
            var grpcResponse = call.ResponseStream.Current;
            var giftCard =
                JsonSerializer.Deserialize<GiftCardDto>(grpcResponse.SerializedGiftCard);
            yield return giftCard;
        }
    }

    public async Task<bool> SellGiftCard(SellGiftCardCommand request,
        CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(request);

        // The whole DTO is sent as one JSON string, mirroring how GetGiftCard reads cards back.
        var sellGiftCardRequest = new SellGiftCardRequest()
        {
            SerializedGiftCard = JsonSerializer.Serialize(request.GiftCard)
        };
        var response = await client.SellGiftCardAsync(sellGiftCardRequest, cancellationToken: cancellationToken);

        return response.Success;
    }
}
