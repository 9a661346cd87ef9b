// Stand-in for the back end's gift cards (GiftCards) and loyalty cards (LoyalityCardRpc): a gift card
// is issued in the seed and loaded with the amount a device sells it for, keeping the customer it is sold
// to (the card's LegalPerson, as the client reads it); loyalty cards come from the seed.
using System.Text.Json.Nodes;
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
        var cards = store.Read(d => d.GiftCards!.ToList()).Where(c => request.CardNumber.Length > 0
            ? Text(Parse(c), "Id") == request.CardNumber
            : (Parse(c)["LegalPerson"] is JsonObject customer ? Text(customer, "Id") : "") == request.LegalPersonId);
        foreach (var card in cards)
            await responseStream.WriteAsync(new GiftCardResponse { SerializedGiftCard = card });
    }

    /// <summary>Loads an issued card with the amount it is sold for; a card not issued is refused.</summary>
    public override Task<SellGiftCardResponse> SellGiftCard(SellGiftCardRequest request, ServerCallContext context)
    {
        var sale = Parse(request.SerializedGiftCard);
        var sold = store.Change(d =>
        {
            var index = d.GiftCards!.FindIndex(c => Text(Parse(c), "Id") == Text(sale, "Id"));
            if (index < 0)
                return false;
            var card = Parse(d.GiftCards[index]);
            card["CurrentAmount"] = ((decimal?)card["CurrentAmount"] ?? 0) + ((decimal?)sale["PurchaseAmount"] ?? 0);
            if (sale["LegalPerson"] is JsonObject customer)
                card["LegalPerson"] = customer.DeepClone();
            d.GiftCards[index] = card.ToJsonString();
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
