/*
 * Holds one entry of a grouped tile grid: either a group header tile with an id, name and color,
 * or an item tile with its row of tiles. EffectiveColor is resolved by TileSchemaResolver from the
 * group color and the single Item's header color.
 */
using System;

using miteRen.Common.Models.TileSchemas;

namespace miteRen.Presentation.Client.Model.Register
{
    public class RegisterDataGridGroupTileItem
    {
        /// <summary>
        /// The default is "id_" followed by a new GUID, so every instance gets a distinct id unless
        /// the caller assigns one.
        /// </summary>
        public string Id { get; set; } = $"id_{Guid.NewGuid()}";
        public string GroupId { get; set; } = string.Empty;
        public string GroupName { get; set; } = string.Empty;
        public string GroupColor { get; set; } = string.Empty;
        public bool IsGroupTile { get; set; }

        public RegisterDataGridTileItem Item { get; set; }

        /// <summary>
        /// The tiles of one grid row, one per column.
        /// </summary>
        public List<RegisterDataGridTileItem> GroupItems { get; set; } = [];

        public string EffectiveColor => TileSchemaResolver.ResolveColor(GroupColor, Item?.TileHeaderHtmlColor);
    }
}
