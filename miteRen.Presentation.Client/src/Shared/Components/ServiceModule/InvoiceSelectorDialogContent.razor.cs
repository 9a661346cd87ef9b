/*
 * Lets the user pick an invoice from a grid and returns the chosen InvoiceDto through
 * GetComponentData, or null before any selection.
 */
namespace miteRen.Presentation.Client.Shared.Components.ServiceModule;

using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using Telerik.Blazor.Components;

public partial class InvoiceSelectorDialogContent : ComponentBase, IComponentDataProvider
{
    [Inject]
    private IMediator Mediator { get; set; } = default!;

    [Parameter]
    public Country Country { get; set; }

    private InvoiceDto? SelectedInvoice { get; set; }

    /// <summary>
    /// Ignores the grid's paging and filter arguments and loads every invoice the GetInvoicesQuery
    /// returns; yields null when the query fails or has no data.
    /// </summary>
    private async Task<InvoiceListModel> OnLoadData(GridReadEventArgs args)
    {
        var request = new GetInvoicesQuery();

        var result = await Mediator.Send(request);
        if (result.Succeeded && result.Data != null)
        {
            return new InvoiceListModel { InvoicesEnumerable = result.Data };
        }

        return null;
    }

    /// <summary>
    /// Overwrites the previous choice, so only the last selected invoice is kept.
    /// </summary>
    private void OnSelected(InvoiceDto invoiceDto)
    {
        SelectedInvoice = invoiceDto;
    }

    public async Task<object?> GetComponentData()
    {
        return await Task.FromResult(SelectedInvoice);
    }
}
