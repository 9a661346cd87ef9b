/*
 * Shows register items as tiles: a header above a DataGridTiles grid that is driven by the shared
 * ViewModel.GridTilesModel. The header is either a strip of category tiles or, in group-navigation
 * mode, a bar with a back button and the current group's name. Tile clicks, group clicks, the back
 * button and searches all call InitializeGridTiles to set the group id and the current price and
 * advance/voucher settings on GridTilesModel, then ask the captured grid to reload. Item and
 * inventory clicks look up the tile's Id in CodeTableCacheService.ItemsMap and then either raise
 * OnItemSelected or open an inventory dialog.
 */
using miteRen.Common.DTOs;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.UI.Services.Dialog.Model;
using System.Linq;
using System.Threading.Tasks;
using miteRen.Common.DTOs.Document;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Localization;
using miteRen.Common.UI.Shared.Model.HTiles;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.Models.TileSchemas;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class TileItems<T, TItem, H> : ComponentBase where T : DocumentHeadDto where TItem : DocumentItemDto where H : RegisterHeaderViewModel<T>
    {
        [Inject] CommonLocalizer CommonLoc { get; set; }
        [Inject] ClientLocalizer Loc { get; set; }
        [Inject] ISDialogService DialogService { get; set; }
        public HTilesViewModel HTilesModel { get; set; } = new HTilesViewModel();

        [CascadingParameter] public RegisterBaseItemViewModel<T, TItem, H> ViewModel { get; set; }

        [Parameter] public string PriceSegmentId { get; set; } = string.Empty;

        [Parameter] public EventCallback<ItemDto> OnItemSelected { get; set; }

        [Parameter] public bool DisallowAdvance { get; set; } = true;
        [Parameter] public bool DisallowVoucher { get; set; } = true;
        [Parameter] public LegalPersonDto LegalPerson { get; set; }

        public DataGridTiles<T, TItem, H> DataGridTiles { get; set; }

        [Inject] IPricelistService pricelistService { get; set; }

        /// <summary>
        /// A null value means the root level of group navigation. SelectedGroup is then null as
        /// well, and the header bar gets the root class.
        /// </summary>
        private string SelectedGroupId { get; set; }

        private TileSchemaDefinition TileSchema => ViewModel?.CodeTableCacheService.TileSchema;

        /// <summary>
        /// With no schema, the default mode value is passed to TileSchemaModes.Resolve. Only a
        /// result of GroupNavigation switches the header to the group bar and lets the component
        /// re-render.
        /// </summary>
        private bool UsesGroupNavigation => TileSchemaModes.Resolve(TileSchema?.Mode ?? default) == TileSchemaModes.GroupNavigation;

        /// <summary>
        /// Looked up by Id on every access. An id that is missing from the schema's groups yields
        /// null, which the header shows as the root level.
        /// </summary>
        private TileGroupDefinition SelectedGroup => TileSchema?.Groups.FirstOrDefault(group => group.Id == SelectedGroupId);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HeaderContentFooterLayout>(0);
            builder.AddAttribute(1, "HeaderContent", (RenderFragment)(headerBuilder =>
            {
                if (UsesGroupNavigation)
                {
                    headerBuilder.OpenElement(2, "div");
                    // At the root the bar gets tile-group-navigation-root, whose visibility:
                    // hidden keeps the bar's 40px of layout space while showing nothing.
                    headerBuilder.AddAttribute(3, "class", "tile-group-navigation " + (SelectedGroup == null ? "tile-group-navigation-root" : string.Empty));
                    if (SelectedGroup != null)
                    {
                        headerBuilder.OpenComponent<TelerikButton>(4);
                        headerBuilder.AddComponentParameter(5, "Class", "tile-group-back");
                        headerBuilder.AddComponentParameter(6, "FillMode", "flat");
                        headerBuilder.AddComponentParameter(7, "Icon", (object)"oi oi-arrow-left");
                        headerBuilder.AddComponentParameter(8, "Title", CommonLoc.GetButtonsbtnBack());
                        headerBuilder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackClicked));
                        headerBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(contentBuilder =>
                        {
                            contentBuilder.AddContent(11, CommonLoc.GetButtonsbtnBack());
                        }));
                        headerBuilder.CloseComponent();
                        headerBuilder.OpenElement(13, "span");
                        headerBuilder.AddAttribute(14, "class", "tile-group-navigation-name");
                        headerBuilder.AddAttribute(15, "title", SelectedGroup.Name);
                        headerBuilder.AddContent(16, SelectedGroup.Name);
                        headerBuilder.CloseElement();
                    }
                    headerBuilder.CloseElement();
                    // Returning here skips the HTiles strip, so in group-navigation mode the
                    // header holds only this bar.
                    return;
                }
                headerBuilder.OpenComponent<HTiles>(17);
                headerBuilder.AddComponentParameter(18, "Model", HTilesModel);
                headerBuilder.AddComponentParameter(19, "OnTileClicked", EventCallback.Factory.Create<HTileItem>(this, OnTileClicked));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(20, "MainContent", (RenderFragment)(mainBuilder =>
            {
                mainBuilder.OpenComponent<DataGridTiles<T, TItem, H>>(21);
                mainBuilder.AddComponentParameter(22, "Model", ViewModel.GridTilesModel);
                mainBuilder.AddComponentParameter(23, "DisplayName2", ViewModel.ParameterLoader.ShowName2OnTiles);
                mainBuilder.AddComponentParameter(24, "OnItemClicked", EventCallback.Factory.Create<RegisterDataGridTileItem>(this, OnItemClicked));
                mainBuilder.AddComponentParameter(25, "OnInventoryClicked", EventCallback.Factory.Create<RegisterDataGridTileItem>(this, OnInventoryClicked));
                mainBuilder.AddComponentParameter(26, "OnGroupClicked", EventCallback.Factory.Create<string>(this, OnGroupClicked));
                // The captured reference stays null until the grid has rendered once, which is why
                // every grid call in this class is null-conditional.
                mainBuilder.AddComponentReferenceCapture(27, value => DataGridTiles = (DataGridTiles<T, TItem, H>)value);
                mainBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            // The style block is emitted with the component markup, so the navigation classes used
            // above are defined wherever this component is rendered.
            builder.AddMarkupContent(29, """
<style>
    .tile-group-navigation {
        display: flex;
        align-items: center;
        width: 100%;
        height: 40px;
        overflow: hidden;
        border-bottom: 1px solid #e6e6e6;
    }

    .tile-group-navigation-root {
        visibility: hidden;
    }

    .mobile.landscape .tile-group-navigation {
        height: auto;
        min-height: 48px;
    }

    .tile-group-back {
        flex: 0 0 auto;
        height: 40px;
        border-radius: 0;
        font-family: inherit;
        font-size: 14px;
        font-weight: 600;
    }

    .tile-group-navigation-name {
        min-width: 0;
        padding: 0 12px;
        overflow: hidden;
        font-size: 14px;
        font-weight: 600;
        text-overflow: ellipsis;
        white-space: nowrap;
    }
</style>
""");
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Hands the pricelist service to the shared grid model before any Initialize call on
            // it.
            ViewModel.GridTilesModel.PricelistService = pricelistService;
            InitializeHTiles();
            // In group-navigation mode the grid starts at the root (group null) right away. In
            // strip mode the grid model is first initialized by a tile click or a search.
            if (UsesGroupNavigation)
            {
                InitializeGridTiles(null);
            }
        }

        protected void OnTileClicked(HTileItem tileitem)
        {
            InitializeGridTiles(tileitem.Id);
            // The model is configured first, and the reload then requeries the grid with the new
            // group.
            DataGridTiles?.ReloadData();
        }

        protected override bool ShouldRender()
        {
            // Returning false freezes the markup after the first render in strip mode. Group
            // navigation needs re-renders so that the back button and the group name follow
            // SelectedGroupId.
            return UsesGroupNavigation;
        }

        private Task OnGroupClicked(string groupId)
        {
            // Clicks with no schema, or with a group id that is not in the schema, are ignored and
            // leave the current selection unchanged.
            if (TileSchema == null || !TileSchema.Groups.Any(group => group.Id == groupId))
            {
                return Task.CompletedTask;
            }

            SelectedGroupId = groupId;
            InitializeGridTiles(SelectedGroupId);
            DataGridTiles?.ReloadData();
            // Re-renders the header bar. This takes effect only when ShouldRender allows it, which
            // means in group-navigation mode.
            return InvokeAsync(StateHasChanged);
        }

        private Task OnBackClicked()
        {
            SelectedGroupId = null;
            InitializeGridTiles(null);
            DataGridTiles?.ReloadData();
            return InvokeAsync(StateHasChanged);
        }

        protected Task OnItemClicked(RegisterDataGridTileItem gridTileItem)
        {
            // Tiles carry only an Id. An id that is missing from ItemsMap is dropped without
            // raising OnItemSelected.
            if (ViewModel != null && ViewModel.CodeTableCacheService.ItemsMap.TryGetValue(gridTileItem.Id, out var item))
            {
                return OnItemSelected.InvokeAsync(item);
            }
            return Task.CompletedTask;
        }

        protected void OnInventoryClicked(RegisterDataGridTileItem gridTileItem)
        {
            if(ViewModel != null)
            {
                if (ViewModel.CodeTableCacheService.ItemsMap.TryGetValue(gridTileItem.Id, out var item))
                {
                    // The dialog title is built from the item's name and measurement unit. The
                    // item itself is passed as the "Item" parameter, and the width is kept between
                    // 1000px and 1500px.
                    DialogService.Show<ItemInventoryByWarehousesDialogContent>(Loc.GetItemsInventoryByWarehouse(item.Name, item.MeasurementUnit), param =>
                    {
                        param.Add("Item", item);
                    }, opt =>
                    {
                        opt.MinWidth = "1000px";
                        opt.MaxWidth = "1500px";
                    });
                }
            }

        }

        protected void InitializeGridTiles(string groupId)
        {
            // This is the one place where the group id, price settings and advance/voucher flags
            // reach the grid model. If ViewModel or GridTilesModel is null, the call does nothing.
            ViewModel?.GridTilesModel?.Initialize(ViewModel, groupId, PriceSegmentId, LegalPerson, DisallowAdvance, DisallowVoucher);
        }

        private void InitializeHTiles()
        {
            if (ViewModel != null && ViewModel.CodeTableCacheService.TileSchema != null)
            {
                HTilesModel.Initialize(ViewModel.CodeTableCacheService.TileSchema);
            }
        }

        public void ReloadData()
        {
            DataGridTiles?.ReloadData();
        }

        public void SetSearchQuery(string SearchQuery)
        {
            if (ViewModel.GridTilesModel != null)
            {
                // A null query is stored as an empty string.
                ViewModel.GridTilesModel.SearchQuery = SearchQuery ?? string.Empty;
                // In group-navigation mode the search runs inside the selected group, or at the
                // root when none is selected. In strip mode it reuses the group the model last
                // recorded in LastGroupId.
                InitializeGridTiles(UsesGroupNavigation ? SelectedGroupId : ViewModel.GridTilesModel.LastGroupId);
                ReloadData();
            }
        }

        /// <summary>
        /// Reruns the current group with the query already stored in the model, for example to
        /// refresh after outside data changed.
        /// </summary>
        public void SetSearchQuery(bool WithInventory)
        {
            if (ViewModel.GridTilesModel != null)
            {
                InitializeGridTiles(UsesGroupNavigation ? SelectedGroupId : ViewModel.GridTilesModel.LastGroupId);
                ReloadData();
            }
        }

        /// <summary>
        /// Stores the values only. They reach GridTilesModel on the next InitializeGridTiles call,
        /// such as the next search or tile click.
        /// </summary>
        public void UpdatePriceParameters(string priceSegmentId, LegalPersonDto legalPerson)
        {
            PriceSegmentId = priceSegmentId;
            this.LegalPerson = legalPerson;
        }

        /// <summary>
        /// Returns true only when the count actually changes. For example, with 4 columns set,
        /// calling ChangeNumberOfColumns(4) returns false and no refresh is requested, while
        /// ChangeNumberOfColumns(5) stores 5, refreshes the grid and returns true.
        /// </summary>
        public bool ChangeNumberOfColumns(int columns)
        {
            if (ViewModel.GridTilesModel != null && ViewModel.GridTilesModel.NumberOfColumns != columns)
            {
                ViewModel.GridTilesModel.NumberOfColumns = columns;
                DataGridTiles?.Refresh();
                return true;                
            }
            return false;
        }
    }
}
