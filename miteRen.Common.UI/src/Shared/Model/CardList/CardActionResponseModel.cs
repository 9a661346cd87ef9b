namespace miteRen.Common.UI.Shared.Model.CardList;

/// <summary>
/// What a card action click reports: the action's id and name and the card's item.
/// </summary>
public class CardActionResponseModel<TItem>
{
    public string Action { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public TItem? Item { get; set; }
}
