/*
 * Code-behind for a Blazor tile grid that works on a GridTilesViewModel, taken from the bound
 * Value when one is given, otherwise from the ViewModel parameter. Move and delete actions are
 * delegated to the view model, then reported through ValueChanged and followed by a re-render.
 * Delete runs only after a yes/no dialog is confirmed. Tile clicks, edits and adds are passed to
 * the parent as callbacks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Models.Tiles;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Model;
using Telerik.Blazor.Components;
using Telerik.FontIcons;


namespace miteRen.Common.UI.Shared.Components
{
    public partial class GridTiles
    {
        #region Parameters


        [Parameter]
        public EventCallback<GridTileItem> OnItemClicked { get; set; }

        [Parameter]
        public EventCallback<GridTileItem> OnNewEditItemClicked { get; set; }

        [Inject] public GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer LocCommon { get; set; }
        [Inject] private ISDialogService? DialogService { get; set; }

        [Parameter]
        public GridTilesViewModel Value { get; set; }
        [Parameter]
        public EventCallback<GridTilesViewModel> ValueChanged { get; set; }

        [Parameter]
        public GridTilesViewModel ViewModel { get; set; } = null;


        [Parameter]
        public RenderFragment<GridTileItem> ItemBodyTemplate { get; set; } = null;

        /// <summary>
        /// Integer division, minus one percent as a gap: 3 columns gives 100/3 = 33, then "32%"; 0
        /// columns gives "auto" instead of dividing by zero.
        /// </summary>
        public string WidthProcantage 
        {
            get
            {
                if (ViewModel.ColumnsCount == 0)
                {
                    return "auto";
                }
                else
                    return ((100 / ViewModel.ColumnsCount) -1).ToString() + "%";
            }
        }

        [Parameter]
        public string TileWidth { get; set; } = "220px";

        #endregion Parameters

        #region Methods

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // When Value is bound it replaces ViewModel; later Value changes are applied in
            // OnParametersSet.
            if (this.Value != null)
            {
                this.ViewModel = this.Value;
            }

        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // When Value is null, ViewModel keeps whatever the parameter or an earlier Value set.
            if (this.Value != null)
            {
                this.ViewModel = this.Value;
            }
        }

        #endregion Methods

        #region Events


        private async Task OnTileButtonClicked(MouseEventArgs args, GridTileItem item)
        {
            await OnItemClicked.InvokeAsync(item);
            return;
        }


        /// <summary>
        /// The view model reorders the items; ValueChanged then hands the same instance back to a
        /// two-way binding, and StateHasChanged redraws the tiles.
        /// </summary>
        public async Task Right(MouseEventArgs args, GridTileItem item)
        {
            await ViewModel.Right(args, item);
            await ValueChanged.InvokeAsync(ViewModel);
            StateHasChanged();
            return;
        }

        public async Task Left(MouseEventArgs args, GridTileItem item)
        {
            await ViewModel.Left(args, item);
            await ValueChanged.InvokeAsync(ViewModel);
            StateHasChanged();
            return;
        }


        public async Task Delete(MouseEventArgs args, GridTileItem item)
        {
            // Without a dialog service nothing is deleted, because no confirmation can be asked
            // for.
            if (DialogService != null)
            {
                var res = await DialogService.ShowYesNoMessageBox(
                                LocCommon?.GetCommonTextConfirmation() ?? "",
                                new MarkupString(LocCommon?.GetButtonsDeleteItemConfirmation() ?? ""),
                                btnYes => { btnYes.ButtonType = SDialogButtonType.btnRed; });
                // A null result, such as a dismissed dialog, counts as "no".
                if (res != null && ((bool)res))
                {
                    await ViewModel.Delete(args, item);
                    await ValueChanged.InvokeAsync(ViewModel);
                    StateHasChanged();
                }
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Passes the clicked item, so the handler edits it.
        /// </summary>
        public async Task SpremeniArtikelDialog(MouseEventArgs args, GridTileItem item)
        {
            await OnNewEditItemClicked.InvokeAsync(item);
            await Task.CompletedTask;
        }

        public async Task DodajArtikelDialog(MouseEventArgs args, GridTileItem item)
        {
            // Passes null rather than the item, so the handler can tell an add from an edit.
            await OnNewEditItemClicked.InvokeAsync(null);
            await Task.CompletedTask;
        }

        /// <summary>
        /// parentItem is ignored; the call only re-reports the current view model to the binding.
        /// </summary>
        public async Task OnArtikelSelectConfirm(object parentItem)
        {
            await ValueChanged.InvokeAsync(ViewModel);
        }

        #endregion Events
    }
}
