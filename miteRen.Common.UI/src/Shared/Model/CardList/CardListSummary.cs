/*
 * Holds a card's count, total, text and currency symbol, which defaults to the euro sign.
 */
namespace miteRen.Common.UI.Shared.Model.CardList;

public class CardListSummary
{
    public int Count { get; set; }

    public decimal Total { get; set; } = 0.0m;

    public string Text { get; set; } = string.Empty;

    public string Currency { get; set; } = "€";
}
