/*
 * Fetches the invoices that the invoice service reports as having issues once, on initialisation,
 * and keeps them in GridData for a Telerik invoice grid.
 */
namespace miteRen.Presentation.Client.Shared.Components.ServiceModule;

using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Telerik.Blazor.Components;

public partial class InvoiceValuesDialogContent : ComponentBase
{
    private TelerikGrid<InvoiceDto>? InvoiceGrid;

    /// <summary>
    /// Stays null until the service call in OnInitializedAsync completes.
    /// </summary>
    private IEnumerable<InvoiceDto>? GridData { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        GridData = await InvoiceService.GetInvoicesWithIssues();
    }

    [Inject]
    private IInvoiceService InvoiceService { get; set; } = default!;

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;
}
