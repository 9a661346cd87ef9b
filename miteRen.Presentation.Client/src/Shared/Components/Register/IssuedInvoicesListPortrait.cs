/*
 * Shows a searchable, paged list of issued invoices in which clicking a row opens that invoice's
 * detail state. The search box debounces input, and the handler trims the text and converts it to
 * upper case. The query also keys the list component, so each change replaces the list. Pages are
 * fetched through the view model using the query, the requested window and a filter taken once
 * from the view model at initialization. Rows are tinted by fiscalization and void status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.List;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class IssuedInvoicesListPortrait : ComponentBase
    {
        /// <summary>
        /// Keeps the portrait container and this component at full height without overflow, so the
        /// list, with flex 1 1 0 and min-height 0, fills the space below the search box.
        /// </summary>
        private const string Styles = @"<style>
    .portrait-layout .portrait-content {
        overflow: hidden;
    }

    .portrait-layout .portrait-content > .mainContainer {
        height: 100%;
        min-height: 0;
        overflow: hidden;
    }

    .issued-invoices-list-portrait {
        height: 100%;
        min-height: 0;
        display: flex;
        flex-direction: column;
        overflow: hidden;
    }

    .invoice-total {
        width: 100%;
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 16px;
        white-space: nowrap;
    }

    .invoice-total-value {
        margin-left: auto;
        text-align: right;
    }

    .invoice-list-item {
        padding: 12px 16px;
        background-color: white;
        border-bottom: 1px solid #E6E6E6;
    }

    .invoice-list-item:hover {
        background-color: #D6D6D6;
            cursor: pointer;
    }

    .invoice-list {
        flex: 1 1 0;
        min-height: 0;
    }

    .search-container {
        margin: 16px;
    }

    .item-name {
        font-weight: 500;        
    }

    .unfiscalized-invoice-container {
        background-color: #ED9996;
    }

    .voided-invoice-container {
        background-color: #F5F5F5;
    }
</style>";

        [CascadingParameter]
        public RegisterInvoiceViewModel ViewModel { get; set; } = default!;

        [Inject]
        private ClientLocalizer Loc { get; set; } = default!;

        [Inject]
        private CommonLocalizer CommonLoc { get; set; } = default!;

        /// <summary>
        /// Holds the normalized query; it is both sent to the view model on reads and used as the
        /// list's render key.
        /// </summary>
        private string SearchQuery { get; set; } = string.Empty;

        private SelectedDocumentSearchParam? InvoiceFilter { get; set; }

        /// <summary>
        /// Takes the pending filter and clears it on the view model, so it applies to this instance
        /// only; a later instance with no new filter lists unfiltered.
        /// </summary>
        protected override void OnInitialized()
        {
            InvoiceFilter = ViewModel.InvoiceToQuery;
            ViewModel.SetInvoiceToQuery(null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "issued-invoices-list-portrait");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "search-container");
            builder.OpenComponent<SearchBox>(4);
            builder.AddComponentParameter(5, "Placeholder", CommonLoc.GetCommonTextSearch3());
            builder.AddComponentParameter(6, "OnValueChanged", EventCallback.Factory.Create<string>(this, OnSearchTextChanged));
            builder.AddComponentParameter(7, "DebounceDelay", 200);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<SList<InvoiceDto>>(8);
            builder.AddComponentParameter(9, "OnRead", EventCallback.Factory.Create<SListReadEventArgs<InvoiceDto>>(this, OnRead));
            builder.AddComponentParameter(10, "Class", "invoice-list");
            builder.AddAttribute(11, "ItemTemplate", (RenderFragment<InvoiceDto>)RenderInvoiceItem);
            // When SearchQuery changes, the key change makes Blazor discard the old SList and
            // build a new one rather than updating the existing instance.
            builder.SetKey(SearchQuery);
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(12, Styles);
        }

        /// <summary>
        /// Unfiscalized takes priority over voided: an invoice that is both unfiscalized and voided
        /// gets the red unfiscalized class. Only the Voided status gets the grey class, so
        /// partially voided invoices keep the default look.
        /// </summary>
        private RenderFragment RenderInvoiceItem(InvoiceDto invoice) => builder =>
        {
            string invoiceClass = string.Empty;
            if (invoice.VATConfirmationStatus != FiscalizationState.Fiscalized)
            {
                invoiceClass = "unfiscalized-invoice-container";
            }
            else if (invoice.VoidStatus == InvoiceVoidStatus.Voided)
            {
                invoiceClass = "voided-invoice-container";
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "invoice-list-item " + invoiceClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInvoiceClick(invoice)));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "item-info");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "item-name");
            builder.AddContent(7, Loc.GetInvoicesInvoiceFURSNumber());
            builder.AddContent(8, ": ");
            builder.AddContent(9, invoice.GetFURSNumber(ViewModel.Country));
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "item-price");
            // The "g" format gives the short date and short time in the current culture; a null
            // IssueDateTime renders nothing.
            builder.AddContent(12, invoice.IssueDateTime?.ToString("g"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "invoice-total");
            builder.OpenElement(15, "span");
            builder.AddContent(16, Loc.GetInvoicesInvoiceAmount());
            builder.CloseElement();
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "invoice-total-value");
            // Always two decimals, independent of the view model's decimal settings; a missing
            // total shows "0.00", and 12.5 shows "12.50".
            builder.AddContent(19, invoice.TotalPayment.GetValueOrDefault().ToString("0.00"));
            builder.AddContent(20, " ");
            builder.AddContent(21, ViewModel.Currency);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        };

        private Task OnSearchTextChanged(string searchText)
        {
            // Null text becomes empty, and "  ab " becomes "AB". The re-render then applies the
            // new key.
            SearchQuery = searchText?.Trim().ToUpperInvariant() ?? string.Empty;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Forwards the list's requested count, start index and cancellation token; a null result
        /// yields an empty page with a total of 0.
        /// </summary>
        private async Task OnRead(SListReadEventArgs<InvoiceDto> args)
        {
            InvoiceListModel? result = await ViewModel.GetInvoicesPaged(SearchQuery, args.Count, args.StartIndex, InvoiceFilter, args.CancellationToken);
            args.Items = result?.InvoicesEnumerable ?? Array.Empty<InvoiceDto>();
            args.TotalCount = result?.Total ?? 0;
        }

        /// <summary>
        /// Passes the clicked invoice under the "Invoice" key, which IssuedInvoicePortrait reads in
        /// the IssuedInvoice state.
        /// </summary>
        private Task OnInvoiceClick(InvoiceDto invoice)
        {
            var parameters = new Dictionary<string, object> { { "Invoice", invoice } };
            return ViewModel.GoToState(RegisterPortraitState.IssuedInvoice, true, parameters);
        }
    }
}
