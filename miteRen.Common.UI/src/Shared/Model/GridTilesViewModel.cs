/*
 * Holds tiles split into groups, with a current group, an edit mode and ordering by Position.
 * SortedItems builds the display list for SelectedGroup from the real items followed by the
 * virtual ones and marks its ends. Left and Right reorder tiles by swapping Position values with a
 * neighbour, while AddItem and Delete change the real list. All of these work on the same two
 * lists, so SortedItems has to be read again after a change to reflect it.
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
    public class GridTilesViewModel
    {
        public List<GridTileItem> _items { get; set; } = new List<GridTileItem>();
        public List<GridTileItem> _itemsVirtual { get; set; } = new List<GridTileItem>();
        public bool EditMode { get; set; } = false;
        public int Type { get; set; } = 0;
        public int SelectedGroup { get; set; } = 0;
        public bool AllowSelect { get; set; } = false;
        public int ColumnsCount { get; set; } = 3;
        public GridTileItem SelectedItem { get; set; } = null;
        public List<GridTileItem> SortedItems
        {
            get
            {
                // Real items of the selected group come first in Position order, then the group's
                // virtual items in their own Position order, so a virtual tile follows every real
                // one whatever its Position.
                List<GridTileItem> returnList = _items.Where(w => w.GroupID == this.SelectedGroup).OrderBy(s => s.Position).ToList();
                returnList.AddRange(_itemsVirtual.Where(w => w.GroupID == this.SelectedGroup).OrderBy(s => s.Position));
                // IsFirst and IsLast are written onto the shared item objects on every read; for
                // three tiles only the first gets IsFirst and only the third gets IsLast.
                for (int i = 0; i < returnList.Count; i++)
                {
                    returnList[i].IsFirst = i == 0;
                    returnList[i].IsLast = i == returnList.Count - 1;
                }
                // Type 0 = Grid; Type 1 = Virtual (sve treba biti na jednoj strani kao da ne postoje _items; tako je za sada)
                if (EditMode == true && this.Type == 0)
                    returnList.Add(new GridTileItem { Id = 0, TileHeaderHtmlColor = "black" } );
                // In edit mode with Type 0 the list ends with an Id 0 placeholder, added after the
                // loop so it never changes IsFirst or IsLast of the real tiles.
                return returnList;
            }
        }
        public List<GridTileItem> Items
        {
            get
            {
                var returnList = new List<GridTileItem>();
                // Skips any tile with Id 0 and returns a new list, so adding to the result leaves
                // _items unchanged; the setter, by contrast, keeps the given list itself.
                returnList.AddRange(_items.Where(w => w.Id != 0));
                return returnList;
            }
            set
            {
                _items = value;
            }
        }
        public async Task Left(MouseEventArgs args, GridTileItem item)
        {
            var oldPos = item.Position;
            // Only real items of the same group are searched, and the nearest lower Position wins.
            // With Positions 1, 2, 3, moving the tile at 3 left swaps it with the tile at 2; at
            // the lowest Position nothing changes.
            GridTileItem LeviItem = this._items.Where(s => s.GroupID == item.GroupID && s.Position < item.Position).OrderByDescending(ord => ord.Position).FirstOrDefault();
            if (LeviItem != null)
            {
                item.Position = LeviItem.Position;
                LeviItem.Position = oldPos;
            }

            await Task.CompletedTask;
        }

        public async Task Delete(MouseEventArgs args, GridTileItem item)
        {
            // Removes from the real list only; a virtual tile passed here stays where it is.
            this._items.Remove(item);

            await Task.CompletedTask;
        }

        public async Task Right(MouseEventArgs args, GridTileItem item)
        {
            var oldPos = item.Position;
            GridTileItem DesniItem = this._items.Where(s => s.GroupID == item.GroupID && s.Position > item.Position).OrderBy(ord => ord.Position).FirstOrDefault();
            if (DesniItem != null)
            {
                item.Position = DesniItem.Position;
                DesniItem.Position = oldPos;
            }

            await Task.CompletedTask;
        }
        public void AddItem(GridTileItem item)
        {
            if (item.Id == 0)
            {
                int maxId = 0;
                int pos = 0;
                var groupItems = new List<GridTileItem>();
                groupItems.AddRange(this._items.Where(w => w.GroupID == this.SelectedGroup));
                if (groupItems.Count > 0)
                {
                    // Id and Position each come from the maximum within the selected group only,
                    // so Ids repeat across groups. With Ids 2 and 5 and Positions 1 and 3 the new
                    // tile gets Id 6 and Position 4; an empty group gives Id 1 and Position 1.
                    maxId = this._items.Where(w => w.GroupID == this.SelectedGroup).Select(s => s.Id).Max();
                    pos = this._items.Where(w => w.GroupID == this.SelectedGroup).Select(s => s.Position).Max();
                }
                item.Id = maxId + 1;
                item.Position = pos + 1;
            }

            // GroupID is overwritten even for tiles that arrive with an Id, which moves them into
            // the selected group.
            item.GroupID = this.SelectedGroup;

            this._items.Add(item);
        }

    }
}
