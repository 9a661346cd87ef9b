/*
 * Lets the user pick tile rows from a Telerik grid and keeps the selection and header color in a
 * view model. The grid pages and filters in memory through OnRead. Selection events and removals
 * replace the SelectedItems list rather than changing it in place. GetComponentData returns the
 * view model itself.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using System.ComponentModel.DataAnnotations;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.TileSchemas;

public partial class TileItemPicker : ComponentBase, IComponentDataProvider
{
    [Inject] private CommonLocalizer Loc { get; set; }

    [Parameter] public TileItemPickerModel ViewModel { get; set; } = new();
    [Parameter] public GridSelectionMode SelectionMode { get; set; } = GridSelectionMode.Single;
    [Parameter] public string SelectedItem { get; set; } = string.Empty;

    protected override void OnParametersSet()
    {
        // A non-empty SelectedItem resets the selection on every parameter pass to the rows with
        // that Id, dropping any other picks; an empty value leaves the selection as it is.
        if(!string.IsNullOrEmpty(SelectedItem))
            ViewModel.SelectedItems = ViewModel.Data.Where(item => item.Id == SelectedItem).ToList();
    }

    private Task OnRead(GridReadEventArgs args)
    {
        IEnumerable<TileItemPickerRow> filteredData = TelerikHelper.ApplyFilters(ViewModel.Data, args.Request.Filters) ?? [];
        // Page is 1-based: page 3 with size 10 skips 20 rows and takes rows 21–30.
        args.Data = filteredData.Skip((args.Request.Page - 1) * args.Request.PageSize).Take(args.Request.PageSize);
        // The total counts all filtered rows, not just this page, so the grid can size its pager;
        // a null filter result becomes empty and gives 0.
        args.Total = filteredData.Count();
        return Task.CompletedTask;
    }

    private void OnSelectionChange(IEnumerable<TileItemPickerRow> items)
    {
        ViewModel.SelectedItems = items.ToList();
    }

    private void RemoveSelectedItem(TileItemPickerRow item)
    {
        // Matches on Id, so every selected row sharing that Id is removed.
        ViewModel.SelectedItems = ViewModel.SelectedItems.Where(selected => selected.Id != item.Id).ToList();
    }

    private void ClearItemColor()
    {
        ViewModel.TileHeaderHtmlColor = null;
    }

    public Task<object> GetComponentData()
    {
        return Task.FromResult<object>(ViewModel);
    }
}
