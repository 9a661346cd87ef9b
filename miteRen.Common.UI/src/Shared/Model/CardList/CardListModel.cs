/*
 * Groups a card list's full and filtered item lists with card dimensions and font settings. Both
 * lists start null, and each size defaults to 200px.
 */
namespace miteRen.Common.UI.Shared.Model.CardList;

public class CardListModel<TItem>
{
    public IReadOnlyList<CardListItem<TItem>> Items { get; set; } = null!;

    public IReadOnlyList<CardListItem<TItem>> ItemsFiltered { get; set; } = null!;

    public string CardWidth { get; set; } = "200px";

    public string CardHeight { get; set; } = "200px";

    public string ContentHeight { get; set; } = "200px";

    public FontModel FontModel { get; set; } = new FontModel();
}
