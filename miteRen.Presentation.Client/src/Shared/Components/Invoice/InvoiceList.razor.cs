/*
 * Code-behind for a Telerik grid of invoices that gets its rows through the grid's read event.
 * Normally each read asks the parent, via OnLoadData, for a model and copies its rows and total
 * into GridData and Total. After Reload(true), one read instead shows the rows already held on
 * InvoiceListModel. Selection is kept on InvoiceListModel, and the grid layout is loaded and saved
 * under a fixed settings key through RegisterLayoutService.
 */
using miteRen.Common.Enumerations;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using miteRen.Common.Models;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Extensions;
using miteRen.Core.Application.Client.Services;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public partial class InvoiceList
{
    [Parameter] public string Currency { get; set; } = "€";
    [Inject] private ICodeTableCacheService CodeTableCacheService { get; set; } = null!;

    [Parameter] public EventCallback<InvoiceDto?> OnSelectedInvoice { get; set; }

    [Inject] private RegisterLayoutService RegisterLayoutService { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    [Parameter] public bool Reorderable { get; set; }
    [Parameter] public bool Resizable { get; set; }
    [Parameter] public bool ColumnsSelectable { get; set; }
    private TelerikGrid<InvoiceDto> InvoiceGrid = null!;
    private IEnumerable<InvoiceDto>? GridData { get; set; }
    private int Total { get; set; }
    [Parameter] public InvoiceListModel InvoiceListModel { get; set; } = new();
    /// <summary>
    /// One-shot flag: Reload sets it, and the next OnReadHandler call clears it again.
    /// </summary>
    private bool CustomData { get; set; } = false;
    [Parameter] public Func<GridReadEventArgs, Task<InvoiceListModel>> OnLoadData { get; set; } = null!;

    [Parameter] public Country Country { get; set; }

    public void LoadData(InvoiceListModel? invoiceListModel)
    {
        if (invoiceListModel is not null)
        {
            GridData = invoiceListModel.InvoicesEnumerable ?? invoiceListModel.InvoicesQueryable;
            Total = invoiceListModel.Total;
            GridData = GridData?.OrderByDescending(o => o.Year).ThenByDescending(o => o.InvoiceNumber);
            // Only the selection is copied onto the component's own model; the incoming invoice
            // lists are kept in GridData, not on InvoiceListModel.
            InvoiceListModel.SelectedItems = invoiceListModel.SelectedItems;
        }
    }

    public Task OnSelected(IEnumerable<InvoiceDto> dtos)
    {
        InvoiceListModel.SelectedItems = dtos.ToList();
        // FirstOrDefault gives null when the selection is empty, so the parent is then told that
        // nothing is selected.
        return OnSelectedInvoice.InvokeAsync(InvoiceListModel.SelectedItems.FirstOrDefault());
    }

    private async Task OnReadHandler(GridReadEventArgs args)
    {
        if (!CustomData)
        {
            if (OnLoadData != null)
            {
                LoadData(await OnLoadData.Invoke(args));
            }

            if (GridData != null)
            {
                var result = GridData.ToDataSourceResult(args.Request);
                // If the requested page lies past the end of the data, the last PageSize rows are
                // shown instead of an empty page. For example, with 12 rows, a page size of 10 and
                // page 3 requested, the result is empty, so rows 3 to 12 are shown. Total still
                // comes from the model, not from the paged result.
                if (GridData.Count() != 0 && result.Data.AsQueryable().Count() == 0)
                {
                    IEnumerable<InvoiceDto> data = GridData.TakeLast(args.Request.PageSize);
                    args.Data = data;
                    args.Total = Total;
                }
                else
                {
                    args.Data = result.Data;
                    args.Total = Total;
                }
            }
            else
            {
                // With no data, the grid gets an empty list and a zero total.
                var result = new DataSourceResult
                {
                    Data = new List<InvoiceDto>(),
                    Total = 0
                };
                args.Data = result.Data;
                args.Total = result.Total;
            }
        }
        else
        {
            if(InvoiceListModel.InvoicesEnumerable != null)
            {
                args.Data = InvoiceListModel.InvoicesEnumerable;
                args.Total = InvoiceListModel.InvoicesEnumerable.Count();
            }
            else if (InvoiceListModel.InvoicesQueryable != null)
            {
                args.Data = InvoiceListModel.InvoicesQueryable;
                args.Total = InvoiceListModel.InvoicesQueryable.Count();
            }
            // Cleared so that the following read goes through OnLoadData again.
            CustomData = false;
        }
    }

    public void Reload(bool customData = false)
    {
        CustomData = customData;
        // Rebind raises OnReadHandler, so the flag must be set before this call.
        InvoiceGrid.Rebind();
    }

    private Task OnPageChanged()
    {
        // Changing the page tells the parent that no invoice is selected.
        return OnSelectedInvoice.InvokeAsync(null);
    }

    private void OnStateInitHandler(GridStateEventArgs<InvoiceDto> args)
    {
        var grid = RegisterLayoutService.LoadGrid<InvoiceDto>("IssuedInvoicesGridSettingsModel");
        if (grid != null)
        {
            // The saved layout replaces the grid's default state only when one was found.
            args.GridState = grid;
        }
    }

    private Task OnStateChangedHandler(GridStateEventArgs<InvoiceDto> args)
    {
        return RegisterLayoutService.SaveGrid(args.GridState, "IssuedInvoicesGridSettingsModel");
    }

    public void SelectRow(InvoiceDto InvoiceToSelect)
    {
        // This replaces the selection with a single invoice and does not raise OnSelectedInvoice.
        InvoiceListModel.SelectedItems.Clear();
        InvoiceListModel.SelectedItems.Add(InvoiceToSelect);
    }
}
