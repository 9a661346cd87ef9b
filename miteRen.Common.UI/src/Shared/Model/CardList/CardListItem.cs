/*
 * Holds one card of a card list: its rendered body, source item, header and footer actions, title,
 * summary and style strings. The action lists start empty, while Content and Summary start null.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Model.CardList;

public class CardListItem<TItem>
{
    public RenderFragment Content { get; set; } = null!;

    public TItem CardListItemObject { get; set; } = default!;

    public List<CardActionModel> HeaderActions { get; set; } = new List<CardActionModel>();

    public string HeaderTitle { get; set; } = string.Empty;

    public CardListSummary Summary { get; set; } = null!;

    public List<CardActionModel> FooterActions { get; set; } = new List<CardActionModel>();

    public string CardClass { get; set; } = string.Empty;

    public string CardBanner { get; set; } = string.Empty;
}
