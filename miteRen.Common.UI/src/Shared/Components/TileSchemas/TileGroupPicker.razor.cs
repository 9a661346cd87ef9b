/*
 * Lists item groups in a Telerik grid that filters and pages them in memory. It exposes the view
 * model through GetComponentData. When SelectedItem holds an id, each parameter update replaces
 * SelectedItems with the groups whose Id matches it.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.TileSchemas;

public sealed class TileGroupPickerModel
{
    public List<ItemGroupDto> Data { get; set; } = [];

    public List<ItemGroupDto> SelectedItems { get; set; } = [];
    public string TileHeaderHtmlColor { get; set; } = "#11FFFF";
}

public partial class TileGroupPicker : IComponentDataProvider
{
    [Parameter]
    public TileGroupPickerModel ViewModel { get; set; } = new TileGroupPickerModel();

    [Parameter]
    public GridSelectionMode SelectionMode { get; set; } = GridSelectionMode.Multiple;

    [Parameter]
    public string SelectedItem { get; set; } = string.Empty;

    protected override void OnParametersSet()
    {
        // An empty or null SelectedItem leaves the selection already held in the model unchanged.
        if (!string.IsNullOrEmpty(this.SelectedItem))
        {
            this.ViewModel.SelectedItems = this.ViewModel.Data
                .Where(group => group.Id == this.SelectedItem)
                .ToList();
        }
    }

    private Task OnRead(GridReadEventArgs args)
    {
        // The null-coalescing fallback lets paging and counting still run, on no rows, when
        // filtering yields null.
        var filteredGroups = TelerikHelper
            .ApplyFilters(this.ViewModel.Data, args.Request.Filters) ?? [];

        // Page is 1-based, so page 3 with a size of 10 skips 20 rows and takes the next 10.
        args.Data = filteredGroups
            .Skip((args.Request.Page - 1) * args.Request.PageSize)
            .Take(args.Request.PageSize);
        // Total counts every filtered row, not just the current page, so the grid can size its
        // pager.
        args.Total = filteredGroups.Count();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns the same model instance, including its live selection, rather than a snapshot.
    /// </summary>
    public Task<object> GetComponentData()
        => Task.FromResult((object)this.ViewModel);
}
