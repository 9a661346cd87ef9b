/*
 * A list of titled options, each with an async click handler that defaults to doing nothing.
 */
namespace miteRen.Common.UI.Shared.Model.Card;

public class SOptionCardModel
{
    public List<SOptionCardItem> Items { get; set; } = new List<SOptionCardItem>();
} 

public class SOptionCardItem
{
    public string Title { get; set; } = string.Empty;
    public Func<Task> OnClick { get; set; } = () => Task.CompletedTask;
}
