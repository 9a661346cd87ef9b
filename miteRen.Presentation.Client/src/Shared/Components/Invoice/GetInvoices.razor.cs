/*
 * Shows a button that lets the user pick a date range in a dialog and then loads the invoices for
 * that range through MediatR. On click it awaits the dialog. Only when the dialog was not
 * cancelled does it send GetInvoicesQuery and walk the returned asynchronous stream. Each non-null
 * invoice goes to OnGetItemCallback as it arrives, and once the stream ends the collected list
 * goes to OnGetAllItems.
 */
using MediatR;
using Microsoft.AspNetCore.Components;

using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public class GetInvoices : ComponentBase
{
    #region Dependencies
    [Inject] private IMediator Mediator { get; set; }
    [Inject] private ISDialogService DialogService { get; set; }
    #endregion


    #region Properties

#pragma warning disable CA1030
    /// <summary>
    /// Invoked once with every non-null invoice after the stream has been fully read; it is not
    /// invoked when the result carries no data or the dialog was cancelled.
    /// </summary>
    [Parameter] public EventCallback<List<InvoiceDto>> OnGetAllItems { get; set; }
    [Parameter] public EventCallback<InvoiceDto> OnGetItemCallback { get; set; }
#pragma warning restore CA1030

    #endregion
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<SPrimaryButton>(0);
        __builder.AddComponentParameter(1, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Func<Task>(this.GetInvoicesData))));
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.AddContent(3, "Get Invoices");
        }));
        __builder.CloseComponent();
    }

    private async Task GetInvoicesData()
    {
        // Awaiting Result suspends until the dialog closes. The options add confirm and cancel
        // buttons so the user can close it either way.
        SDialogResult dialogResult = await DialogService.Show<DateSelectorDialogContent>("Get invoices", delegate (SDialogOptions o)
        {
            o.AddConfirmCancelButton(null, null, false);
        }).Result;

        if(dialogResult.Cancelled is false)
        {
            // The as cast gives null when the dialog returned no data or data of another type. The
            // query then spans DateTime.MinValue to DateTime.MaxValue, so no date limit applies.
            DateSelectorViewModel dateSelectorViewModel = dialogResult.Data as DateSelectorViewModel;
            GetInvoicesQuery query = new GetInvoicesQuery
            {
                DateFrom = dateSelectorViewModel is not null ? dateSelectorViewModel.DateFrom : DateTime.MinValue,
                DateTo = dateSelectorViewModel is not null ? dateSelectorViewModel.DateTo : DateTime.MaxValue,
            };


            var result = await Mediator.Send(query);
            var invoices = result.Data;

            List<InvoiceDto> invoicesList = new List<InvoiceDto>();
            if (invoices is not null)
            {
                // Each callback is awaited before the next item is pulled, so the parent can show
                // invoices one by one while the rest still load. An empty stream still hands an
                // empty list to OnGetAllItems.
                await foreach (InvoiceDto? invoice in invoices)
                {
                    if(invoice is not null)
                    {
                        await OnGetItemCallback.InvokeAsync(invoice);
                        invoicesList.Add(invoice);
                    }
                }
                await OnGetAllItems.InvokeAsync(invoicesList);
            }

        }
    }
}
