using miteRen.Common.DTOs;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Model.HTiles;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Components;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.DataGridItems;
using miteRen.Presentation.Client.Model.Register;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Document;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.UI.Services.Localization;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    /// <summary>
    /// Item grid with a header strip of category tiles. The item grid is its own component, so this
    /// component never re-renders itself after the first render.
    /// </summary>
    public class TableItems<T, TItem, H> : ComponentBase where T : DocumentHeadDto where TItem : DocumentItemDto where H : RegisterHeaderViewModel<T>
    {
        [Inject] ILogger Logger { get; set; }
        [Inject] CommonLocalizer CommonLoc { get; set; }
        [Inject] ClientLocalizer Loc { get; set; }
        [Inject] IPricelistService PricelistService { get; set; }
        [Inject] IInventoryService InventoryService { get; set; }
        [Inject] IMediator Mediator { get; set; }

        [Parameter] public string PriceSegmentId { get; set; } = string.Empty;

        [CascadingParameter] public AppContextProvider AppContext { get; set; }

        [CascadingParameter] public RegisterBaseItemViewModel<T, TItem, H> ViewModel { get; set; }

        [Parameter] public EventCallback<ItemDto> OnItemSelected { get; set; }

        [Parameter] public bool DisallowAdvance { get; set; } = true;
        [Parameter] public bool DisallowVoucher { get; set; } = true;
        [Parameter] public LegalPersonDto LegalPerson { get; set; }

        public DataGridItemsViewModel<T, TItem, H> GridItemsModel { get; set; }
        private DataGridItems<T, TItem, H> DataGridItems { get; set; }

        /// <summary>
        /// The sequence numbers stay fixed across renders so that Blazor's diff can match each
        /// component and attribute to its earlier self. New calls need new, unused numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HeaderContentFooterLayout>(0);
            builder.AddAttribute(1, "HeaderContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<HTiles>(2);
                headerBuilder.AddComponentParameter(3, "Model", HTilesModel);
                headerBuilder.AddComponentParameter(4, "OnTileClicked", EventCallback.Factory.Create<HTileItem>(this, OnTileClicked));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(5, "MainContent", (RenderFragment)(mainBuilder =>
            {
                mainBuilder.OpenComponent<DataGridItems<T, TItem, H>>(6);
                mainBuilder.AddComponentParameter(7, "Model", GridItemsModel);
                mainBuilder.AddComponentParameter(8, "OnItemClicked", EventCallback.Factory.Create<RegisterDataGridItem>(this, OnItemClicked));
#if GRID_EDITS_ITEMS // the item grid has no in-place editing and no such parameters
                mainBuilder.AddComponentParameter(9, "AllowQuantityEdit", ViewModel.AllowViewEditing);
                mainBuilder.AddComponentParameter(10, "AllowPriceEdit", ViewModel.AllowViewEditing);
                mainBuilder.AddComponentParameter(11, "AllowDiscountEdit", ViewModel.AllowViewEditing);
#endif
                mainBuilder.AddComponentParameter(12, "DisallowAdvance", DisallowAdvance);
                mainBuilder.AddComponentParameter(13, "DisallowVoucher", DisallowVoucher);
                // The captured reference stays null until the grid has rendered once, so
                // ReloadData uses a null-conditional call.
                mainBuilder.AddComponentReferenceCapture(14, value => DataGridItems = (DataGridItems<T, TItem, H>)value);
                mainBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected void OnTileClicked(HTileItem tileitem)
        {
            InitializeGridTiles(tileitem);
        }

        /// <summary>
        /// Returning false freezes this markup after the first render. Tile clicks and searches
        /// rebind the grid through its model instead. A parameter change alone never re-renders the
        /// grid, which keeps the edit flags it got at the start.
        /// </summary>
        protected override bool ShouldRender()
        {
            return false;
        }

        protected Task OnItemClicked(RegisterDataGridItem griditem)
        {
            return OnItemSelected.InvokeAsync(griditem.Item);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The model is built only once, here. A later change to PriceSegmentId or LegalPerson
            // does not reach it through this method.
            GridItemsModel = new DataGridItemsViewModel<T, TItem, H>(AppContext.Context, Mediator, InventoryService, PricelistService, Loc, CommonLoc, this.Logger);
            // Price parameters are applied here during initialization. UpdatePriceParameters later
            // passes new values to GridItemsModel.
            GridItemsModel.SetPriceParameters(PriceSegmentId, this.LegalPerson);
            InitializeHTiles();

        }

        private void InitializeHTiles()
        {
            // The tile strip stays empty when there is no view model or no tile schema.
            if (ViewModel != null && ViewModel.CodeTableCacheService.TileSchema != null)
            {
                HTilesModel.Initialize(ViewModel.CodeTableCacheService.TileSchema);
            }
        }

        protected void InitializeGridTiles(HTileItem tileitem)
        {
            if (ViewModel != null && GridItemsModel != null)
            {
                GridItemsModel.Initialize(ViewModel, tileitem, DisallowAdvance, DisallowVoucher);
                // Grid comes from GridItemsModel. Rebind requeries the grid with the tile and
                // search query just set.
                GridItemsModel.Grid?.Rebind();
            }
        }

        public void ReloadData()
        {
            DataGridItems?.ReloadData();
        }

        public void SetSearchQuery(string SearchQuery)
        {
            if (GridItemsModel != null)
            {
                GridItemsModel.SearchQuery = SearchQuery;
                // Reapplies the last clicked tile so that the search runs inside the current
                // category. Before any tile is clicked, that tile is whatever LastHTileItem holds.
                InitializeGridTiles(GridItemsModel.LastHTileItem);
            }
        }

        /// <summary>
        /// Reruns the current tile and query unchanged, for example to refresh after outside data
        /// changed.
        /// </summary>
        public void SetSearchQuery()
        {
            if (GridItemsModel != null)
            {
                InitializeGridTiles(GridItemsModel.LastHTileItem);
            }
        }

        public void UpdatePriceParameters(string priceSegmentId, LegalPersonDto legalPerson)
        {
            PriceSegmentId = priceSegmentId;
            this.LegalPerson = legalPerson;
            GridItemsModel?.SetPriceParameters(priceSegmentId, legalPerson);
        }

        public HTilesViewModel HTilesModel { get; set; } = new HTilesViewModel();
    }
}
