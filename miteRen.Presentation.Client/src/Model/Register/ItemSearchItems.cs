namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// Layout numbers under which the item search box keeps its query: the table list and the tile
/// grid.
/// </summary>
public static class ItemSearchItems
{
    public const int ItemTable = 1;
    public const int ItemGrid = 2;
}
