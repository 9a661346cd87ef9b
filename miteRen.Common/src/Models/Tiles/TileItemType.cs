namespace miteRen.Common.Models.Tiles
{
    /// <summary>
    /// GroupTileItem.Type: 0 is a group of hand-placed tiles; Group is a group filled from the
    /// items of the item group named by GroupID (shown with "(S)").
    /// </summary>
    public enum TileItemType
    {
        Group = 1
    }
}
