/*
 * Lets the user search invoices by a text query, lists the matches in a grid, and returns the full
 * invoice for the selected row when the host dialog asks for component data. The search box
 * updates SearchQuery, and OnSearchChanged passes it to LoadInvoiceData, which sends
 * GetRemoteInvoicesQuery through the mediator, refills InvoiceData and rebinds the grid. A row
 * selection stores one invoice. GetComponentData then sends GetInvoiceQuery built from that row
 * and returns the invoice on success, the NoInternetAccessException itself on that error, or null
 * otherwise.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using GetInvoiceQuery = miteRen.Core.Application.Client.Features.RPC.Invoices.Queries.GetInvoiceQuery;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Common.Models;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public partial class RemoteInvoicesDialogContent : ComponentBase, IComponentDataProvider
{
    [Inject]
    private CommonLocalizer CommonLoc { get; set; } = null!;
    
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;
    [Inject]
    private ISDialogService DialogService { get; set; } = null!;
    [Inject]
    private IMediator Mediator { get; set; } = null!;
    [Parameter]
    public Country Country { get; set; }
    private SearchBox SearchBox { get; set; } = null!;
    private string SearchQuery { get; set; } = string.Empty;
    private List<InvoiceDto> InvoiceData { get; set; } = new();
    private InvoiceDto? SelectedInvoice { get; set; }
    private bool Error { get; set; }
    private string ErrorMessage { get; set; } = string.Empty;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Focus is deferred by 150 ms because the SearchBox reference is set only by rendering,
        // which has not happened yet in OnInitialized; the callback does nothing once its token is
        // cancelled.
        TaskHelper.ExecuteTask(cancellationToken => cancellationToken.IsCancellationRequested ? Task.CompletedTask : InvokeAsync(SearchBox.SetFocus), StartDelay: 150);
    }

    private async Task LoadInvoiceData(string searchQuery = "")
    {
        var dialog = DialogService.ShowLoader();
        Error = false;
        ErrorMessage = string.Empty;
        // The selection and rows are cleared before the request, so an empty or failed search
        // leaves nothing to return from GetComponentData.
        SelectedInvoice = null;
        InvoiceData.Clear();
        // An empty query sends no request and only empties the grid.
        if (!string.IsNullOrEmpty(searchQuery))
        {
            try
            {
                // The dates span the whole DateTime range, so only the text query is supplied as a
                // search value.
                var request = new GetRemoteInvoicesQuery
                {
                    DateFrom = DateTime.MinValue,
                    DateTo = DateTime.MaxValue,
                    IgnoreCreatedBy = true,
                    ReturnOtherRegisters = true,
                    SeachQuery = searchQuery
                };
                foreach (var invoice in await Mediator.Send(request))
                {
                    InvoiceData.Add(invoice);
                }
            }
            catch (Exception e)
            {
                // Any exception is caught and its message kept for display; Error stays true until
                // the next load resets it.
                Error = true;
                ErrorMessage = e.Message;
            }
        }

        // Rebind runs on every path, including an empty query or a failed request, so the grid
        // never keeps rows from an earlier search after InvoiceData is cleared.
        InvoiceGrid.Rebind();
        dialog.Close();
        // Focus returns to the search box so the user can type the next query straight away.
        await SearchBox.SetFocus();
    }

    private void OnSearchParametersChanged(string searchQuery)
    {
        SearchQuery = searchQuery;
    }

    private async Task OnSearchChanged()
    {
        // A search started while another is loading is dropped, not queued, so a query typed
        // during the load is not sent until the user searches again.
        if (!IsLoading)
        {
            IsLoading = true;
            await LoadInvoiceData(SearchQuery);
            IsLoading = false;
        }
    }

    private void OnRowSelected(IEnumerable<InvoiceDto> SelectedInvoices)
    {
        // Only the first selected row is kept; an empty selection sets null.
        SelectedInvoice = SelectedInvoices.FirstOrDefault();
    }

    private TelerikGrid<InvoiceDto> InvoiceGrid = null!;

    private bool IsLoading;

    public async Task<object?> GetComponentData()
    {
        if (SelectedInvoice is not null)
        {
            try
            {
                // A null Year or InvoiceNumber becomes 0 through GetValueOrDefault, while both ids
                // are passed as they are, with the null-forgiving operator.
                var invoiceResult = await Mediator.Send(new GetInvoiceQuery
                {
                    InternalInvoiceNumber = SelectedInvoice.InternalInvoiceNumber,
                    Year = SelectedInvoice.Year.GetValueOrDefault(),
                    BusinessPremiseId = SelectedInvoice.BusinessPremiseId!,
                    ElectronicDeviceId = SelectedInvoice.ElectronicDeviceId!,
                    FURSNumber = SelectedInvoice.InvoiceNumber.GetValueOrDefault()
                });

                // An unsuccessful result, or a successful one with null Data, falls through and
                // returns null.
                if (invoiceResult is { Succeeded: true, Data: not null })
                {
                    return invoiceResult.Data;
                }
            }
            catch (NoInternetAccessException e)
            {
                // This exception is returned as data rather than thrown, so the caller can tell a
                // lack of connectivity apart from no selection; any other exception propagates.
                return e;
            }
        }

        return null;
    }

}
