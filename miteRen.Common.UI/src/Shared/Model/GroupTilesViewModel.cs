/*
 * Keeps a flat list of group tiles ordered by Position, adding, removing and reordering them and
 * tracking a selected tile. Items hands out a Position-ordered copy. AddItem with a tile assigns
 * the next Id and Position when Id is 0 and selects that tile. Left and Right swap Position with
 * the nearest tile across the whole list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Models.Tiles;
using miteRen.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Model
{
    public class GroupTilesViewModel
    {
        public EventCallback<GroupTileItem> OnItemAdded { get; set; }
        public EventCallback<GroupTileItem> OnItemChanged { get; set; }
        public List<GroupTileItem> _items = new List<GroupTileItem>();
        public bool EditMode { get; set; } = false;

        public GroupTileItem SelectedItem { get; set; } = new GroupTileItem();

        public List<GroupTileItem> Items
        {
            get
            {
                return this._items.OrderBy(o => o.Position).ToList();
            }
            set
            {
                this._items = value;
            }
        }
        /// <summary>
        /// Adds a fresh tile, set up by the callback, as it is: no Id or Position is assigned and
        /// the tile is not selected; a null callback adds a default tile.
        /// </summary>
        public void AddItem(Action<GroupTileItem> setupItem)
        {
            var gt = new GroupTileItem();

            setupItem?.Invoke(gt);

            this._items.Add(gt);
        }
        public void AddItem(GroupTileItem item)
        {
            // Numbering runs over all items rather than one group: with Ids 1 and 4 and Positions
            // 2 and 3 the new tile gets Id 5 and Position 4.
            if (item.Id == 0)
            {
                int maxId = 0;
                int pos = 0;
                if (this._items.Count > 0)
                {
                    maxId = this._items.Select(s => s.Id).Max();
                    pos = this._items.Select(s => s.Position).Max();
                }
                item.Id = maxId + 1;
                item.Position = pos + 1;
            }
            this._items.Add(item);
            this.SelectedItem = item;
        }

        /// <summary>
        /// Appends without renumbering, so Ids and Positions are kept exactly as given.
        /// </summary>
        public void AddItems(List<GroupTileItem> items)
        {
            this._items.AddRange(items);
        }

        public void DeleteItem(GroupTileItem item)
        {
            this._items.Remove(item);
        }

        public async Task Left(MouseEventArgs args, GroupTileItem item)
        {
            var oldPos = item.Position;
            // With no grouping, the tile with the nearest lower Position anywhere in the list is
            // the one swapped; at the lowest Position nothing moves.
            GroupTileItem LeviItem = this._items.Where(s => s.Position < item.Position).OrderByDescending(ord => ord.Position).FirstOrDefault();
            if (LeviItem != null)
            {
                item.Position = LeviItem.Position;
                LeviItem.Position = oldPos;
            }

            await Task.CompletedTask;
        }

        public async Task Right(MouseEventArgs args, GroupTileItem item)
        {
            var oldPos = item.Position;
            GroupTileItem DesniItem = this._items.Where(s => s.Position > item.Position).OrderBy(ord => ord.Position).FirstOrDefault();
            if (DesniItem != null)
            {
                item.Position = DesniItem.Position;
                DesniItem.Position = oldPos;
            }

            await Task.CompletedTask;
        }
    }
}
