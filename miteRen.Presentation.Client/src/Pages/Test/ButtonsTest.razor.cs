/*
 * Loads a test page's tile buttons: it reads the default button schema's id from a parameter,
 * fetches that schema and deserializes its JSON into group tiles and grid tiles. Both view models
 * are switched to read-only mode, and the first group is preselected. For every group-type tile,
 * any stored grid tiles linked to it are discarded and rebuilt from the database items in that
 * group, into the virtual item list. Group clicks then change which group the grid shows.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Models;
using miteRen.Common.Models.Tiles;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Model;
using miteRen.Core.Application.Client.Features.ButtonSchema.DTOs;
using miteRen.Core.Application.Client.Features.ButtonSchemas.Queries;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Pages.Test
{
    public partial class ButtonsTest
    {
        public GridTiles gridTiles { get; set; } = new GridTiles();

        public GroupTilesViewModel ModelGrpTiles { get; set; } = new GroupTilesViewModel();
        private string[] Colors = { "#009933", "#ffff00", "#0066ff", "#ff3300", "#996633", "#ff33cc", "#666699" };

        public GridTilesViewModel ModelGridTiles { get; set; } = new GridTilesViewModel();

        [Inject]
        private IMediator Mediator { get; set; }

        [Inject]
        private IPosDbContextFactory dbFactory { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        protected async Task LoadData()
        {
            // The context is disposed when the method returns, so both database reads below must
            // finish inside this call.
            using var db = await dbFactory.CreateDbContextAsync();

            var q1 = new GetParameterQuery { Name = "DefaultButtonSchema" };
            var retv1 = await Mediator.Send(q1);

            if (retv1 != null)
            {
                // The schema id comes from the parameter's value, so a missing parameter value
                // falls back to an empty id.
                var q2 = new GetButtonSchemaQuery { Id = retv1?.Data?.Value ?? "" };
                Result<ButtonSchemaDto> retv2 = await Mediator.Send(q2);

                TileDataSchema jsonb = new TileDataSchema();
                if (retv2 != null)
                {
                    if (retv2.Data?.Schema != null)
                    {
                        // The result is checked for null below, because deserializing a JSON null
                        // gives null despite the null-forgiving operator.
                        jsonb = System.Text.Json.JsonSerializer.Deserialize<TileDataSchema>(retv2.Data.Schema)!;
                    }
                }

                if (jsonb != null)
                {
                    ModelGrpTiles.EditMode = false;
                    ModelGrpTiles._items = jsonb.GroupItems;
                    // The check keeps an empty schema from indexing into an empty list, which
                    // would leave nothing selected.
                    if (ModelGrpTiles._items.Count > 0)
                    {
                        ModelGrpTiles.SelectedItem = ModelGrpTiles._items[0];
                        // The grid filters its tiles by this group Id, the same value
                        // OnGroupSelectionChanged sets later.
                        ModelGridTiles.SelectedGroup = ModelGrpTiles._items[0].Id;
                    }

                    ModelGridTiles.EditMode = false;
                    ModelGridTiles._items = jsonb.Items;
                    // Button schemas are keyed by Id so group tiles can look up their display
                    // name, and ToDictionary throws if two rows share an Id.
                    var Buttons = db.ButtonSchema.ToDictionary(k => k.Id);
                    // Load tile items with group
                    foreach (var item in ModelGrpTiles._items.Where(w => w.Type == (int)TileItemType.Group))
                    {
                        // Remove buttons items for Group
                        var itemsForTile = ModelGridTiles._items.Where(w => w.GroupID == item.Id).ToList();
                        // The matches were copied with ToList first, so removing them from the
                        // same list does not break the enumeration.
                        foreach (var tileItem in itemsForTile)
                        {
                            ModelGridTiles._items.Remove(tileItem);
                        }

                        // Get text for group schema
                        if (item.GroupID != "" && Buttons.ContainsKey(item.GroupID))
                        {
                            // The group tile's stored text is overwritten by the current name of
                            // the referenced button schema.
                            item.Text = Buttons[item.GroupID].Name;
                        }

                        // Create new items for group and add them on ModelGridTiles
                        int pos = 0;
                        // The counter restarts for each group, so every group's tiles get
                        // positions 1, 2, 3… and Ids −1, −2, −3…
                        foreach (var w in db.Items.Where(w => w.Group == item.GroupID))
                        {
                            pos++;
                            // Calculate color for button
                            string tileHeaderHtmlColor = item.TileHeaderHtmlColor;
                            {
                                char c = w.Id.Last();
                                // The palette colour depends only on the item Id's last character:
                                // a last character of '5' has code 53, and 53 % 7 = 4, giving
                                // Colors[4].
                                tileHeaderHtmlColor = Colors[(int)c % Colors.Count()];
                            }

                            // Add item
                            var newTileItem = new GridTileItem
                            {
                                Id = -pos, // Negativni broj jer su Gumbi za artikle
                                GroupID = item.Id,
                                Position = pos,
                                Cena = w.Price ?? 0,
                                Text = w.Name,
                                SifraArtikla = w.Id,
                                TileHeaderHtmlColor = tileHeaderHtmlColor,
                                Barcode = w.Barcode,
                                Name2 = w.Name2                                
                            };
                            // The rebuilt tiles go to the virtual list, not to the deserialized
                            // items they replace.
                            ModelGridTiles._itemsVirtual.Add(newTileItem);
                        }

                    }
                }
            }
        }


        public void OnGridTileItemClicked(GridTileItem SelectedTile)
        { }

        /// <summary>
        /// Only the selected tile's Id is passed on, so the grid switches to the tiles whose
        /// GroupID matches it.
        /// </summary>
        public void OnGroupSelectionChanged(TileItem SelectedTile)
        {
            ModelGridTiles.SelectedGroup = SelectedTile.Id;
        }

    }
}
