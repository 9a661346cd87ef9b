// Stand-in for the back end's gift cards (GiftCards) and loyalty cards (LoyalityCardRpc): keeps the
// gift cards the devices sell and answers loyalty cards from the seed.
using Grpc.Core;
using miteRen.gRPC.Protos;
using miteRen.gRPC.Protos.GiftCards;
using miteRen.gRPC.Protos.LoyalityCardRpc;
using static Backend.Json;

namespace Backend.Services;

public sealed class GiftCardsService(Store store) : GiftCards.GiftCardsBase
{
    /// <summary>The card with the number (its Id), or every card of the customer when no number is given.</summary>
    public override async Task GetGiftCard(GiftCardRequest request, IServerStreamWriter<GiftCardResponse> responseStream, ServerCallContext context)
    {
        var cards = store.Read(d => d.GiftCards.ToList()).Where(c => request.CardNumber.Length > 0
            ? Text(Parse(c), "Id") == request.CardNumber
            : Text(Parse(c), "CustomerId") == request.LegalPersonId);
        foreach (var card in cards)
            await responseStream.WriteAsync(new GiftCardResponse { SerializedGiftCard = card });
    }

    public override Task<SellGiftCardResponse> SellGiftCard(SellGiftCardRequest request, ServerCallContext context)
    {
        var card = Parse(request.SerializedGiftCard);
        var sold = Text(card, "Id").Length > 0 && store.Change(d =>
        {
            if (d.GiftCards.Any(c => Text(Parse(c), "Id") == Text(card, "Id")))
                return false;
            d.GiftCards.Add(card.ToJsonString());
            return true;
        });
        return Task.FromResult(new SellGiftCardResponse { Success = sold });
    }
}

public sealed class LoyalityCardService(Store store) : LoyalityCardRpc.LoyalityCardRpcBase
{
    public override Task<LoyalityCard> GetLoyalityCard(GetLoyalityCardRequest request, ServerCallContext context)
        => Task.FromResult(Seed.Messages<LoyalityCard>(store.Seed.LoyalityCards).FirstOrDefault(c => request.CardId.Length > 0
                ? c.CardId == request.CardId : c.CustomerId == request.CustomerId)
            ?? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "Loyalty card not found.")));
}
