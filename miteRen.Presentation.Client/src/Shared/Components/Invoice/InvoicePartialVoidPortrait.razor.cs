/*
 * Shows the items of the invoice stored under "Invoice" in ViewModel.InvoiceStateParameters as a
 * selectable SList and reports selection changes to the parent. OnInitializedAsync runs first.
 * With no invoice it sends the view model back to the invoice list state. Otherwise it may
 * preselect every item when a one-shot select-all flag is present. Each selection change from the
 * list replaces SelectedItems and then raises OnChanged, so a parent can read SelectedItemsToVoid
 * in its handler. BuildRenderTree supplies the header and the per-item markup as render fragments,
 * and always appends a style block.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Shared.Components.List;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Layouts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Invoice
{
    public class InvoicePartialVoidPortrait : ComponentBase
    {
        /// <summary>
        /// The 88px height of .invoice-partial-void-item equals the ItemSize passed to SList, so
        /// change the two together.
        /// </summary>
        private const string Styles = """
            <style>
                .portrait-layout .portrait-content {
                    overflow: hidden;
                }

                .portrait-layout .portrait-content > .mainContainer {
                    height: 100%;
                    min-height: 0;
                    overflow: hidden;
                }

                .invoice-partial-void-list {
                    height: 100%;
                    min-height: 0;
                }

                .invoice-partial-void-item {
                    display: flex;
                    align-items: center;
                    height: 88px;
                    padding: 8px 16px 8px 0;
                    border-bottom: 1px solid #E6E6E6;
                    box-sizing: border-box;
                }

                .invoice-partial-void-item-info {
                    display: flex;
                    flex: 1 1 auto;
                    flex-direction: column;
                    min-width: 0;
                }

                .invoice-partial-void-item-name {
                    overflow: hidden;
                    text-overflow: ellipsis;
                    white-space: nowrap;
                    color: #121212;
                    font-size: 16px;
                    font-weight: 500;
                }

                .portrait .invoice-partial-void-item-name {
                    color: #023444;
                }

                .invoice-partial-void-item-detail {
                    display: flex;
                    justify-content: space-between;
                    gap: 16px;
                    min-width: 0;
                    font-size: 14px;
                }

                .invoice-partial-void-item-label {
                    flex: 0 0 auto;
                    color: #757575;
                }

                .invoice-partial-void-item-detail-value {
                    min-width: 0;
                    overflow: hidden;
                    color: #121212;
                    text-align: right;
                    text-overflow: ellipsis;
                    white-space: nowrap;
                }

                .portrait .invoice-partial-void-item-detail-value {
                    color: #023444;
                }

                .invoice-partial-void-item-amount {
                    font-weight: 500;
                }

                .invoice-partial-header-content {
                    height: 48px;
                    min-height: 48px;
                    font-weight: 500;
                    padding: 12px 16px;
                    background-color: white;
                    border-bottom: 1px solid #E6E6E6;
                }
            </style>
            """;

        /// <summary>
        /// Declared non-null with default!, and the Invoice getter and OnInitializedAsync
        /// dereference it directly, so a RegisterInvoiceViewModel must cascade from an ancestor.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel ViewModel { get; set; } = default!;

        /// <summary>
        /// Raised only after SelectedItems has been replaced, so handlers see the new selection.
        /// </summary>
        [Parameter]
        public EventCallback OnChanged { get; set; }

		/// <summary>
		/// Public read-only view of the current selection for a parent that holds a reference to
		/// this component.
		/// </summary>
		public IReadOnlyList<InvoiceItemDto> SelectedItemsToVoid => SelectedItems;

        [Inject]
        private ClientLocalizer Loc { get; set; } = default!;

        /// <summary>
        /// Starts empty and is swapped for a new list on each change or on select-all, never
        /// mutated in place.
        /// </summary>
        private IReadOnlyList<InvoiceItemDto> SelectedItems { get; set; } = Array.Empty<InvoiceItemDto>();

        /// <summary>
        /// Looked up again on every access, so it follows later changes to the state dictionary. It
        /// yields null when the dictionary is null, the key is missing, or the stored value is not
        /// an InvoiceDto.
        /// </summary>
        private InvoiceDto? Invoice
        {
            get
            {
                object? invoice = null;
                // With a null dictionary the ?. makes the result null, and "!= true" treats that
                // the same as a failed lookup.
                if (ViewModel.InvoiceStateParameters?.TryGetValue("Invoice", out invoice) != true)
                {
                    return null;
                }

                return invoice as InvoiceDto;
            }
        }

		/// <summary>
		/// The caller sets this key in InvoiceStateParameters. OnInitializedAsync removes it when
		/// reading it.
		/// </summary>
		public const string SelectAllItemsStateParameter = "SelectAllInvoiceItems";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Without an invoice only the style block is rendered. OnInitializedAsync has already
            // started navigation to the invoice list.
            if (Invoice != null)
            {
                // The sequence numbers inside the fragments (8–10 and 12–38) are fixed literals
                // that fill the gaps between the outer ones. Keep every number constant and unique
                // per source position when editing.
                RenderFragment headerContent = headerBuilder =>
                {
                    headerBuilder.OpenElement(8, "div");
                    headerBuilder.AddAttribute(9, "class", "invoice-partial-header-content");
                    headerBuilder.AddContent(10, Loc.GetItemsCardTitle());
                    headerBuilder.CloseElement();
                };

                RenderFragment<InvoiceItemDto> itemTemplate = item => itemBuilder =>
                {
                    itemBuilder.OpenElement(12, "div");
                    itemBuilder.AddAttribute(13, "class", "invoice-partial-void-item");
                    itemBuilder.OpenElement(14, "div");
                    itemBuilder.AddAttribute(15, "class", "invoice-partial-void-item-info");

                    itemBuilder.OpenElement(16, "span");
                    itemBuilder.AddAttribute(17, "class", "invoice-partial-void-item-name");
                    // An empty or whitespace name shows as "-".
                    itemBuilder.AddContent(18, ValueOrDash(item.Name));
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(19, "\r\n                    ");

                    itemBuilder.OpenElement(20, "div");
                    itemBuilder.AddAttribute(21, "class", "invoice-partial-void-item-detail");
                    itemBuilder.OpenElement(22, "span");
                    itemBuilder.AddAttribute(23, "class", "invoice-partial-void-item-label");
                    itemBuilder.AddContent(24, Loc.GetItemsBarcodeOrID());
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(25, "\r\n                        ");
                    itemBuilder.OpenElement(26, "span");
                    itemBuilder.AddAttribute(27, "class", "invoice-partial-void-item-detail-value");
                    itemBuilder.AddContent(28, ValueOrDash(item.ItemCode));
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(29, "\r\n                    ");

                    itemBuilder.OpenElement(30, "div");
                    itemBuilder.AddAttribute(31, "class", "invoice-partial-void-item-detail");
                    itemBuilder.OpenElement(32, "span");
                    itemBuilder.AddAttribute(33, "class", "invoice-partial-void-item-label");
                    itemBuilder.AddContent(34, Loc.GetItemsFinalValue());
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(35, "\r\n                        ");
                    itemBuilder.OpenElement(36, "span");
                    itemBuilder.AddAttribute(37, "class", "invoice-partial-void-item-detail-value invoice-partial-void-item-amount");
                    // Uses the view model's decimal count and currency rather than a fixed format.
                    itemBuilder.AddContent(38, FormatAmount(item.Value));
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();

                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                };

                builder.OpenComponent<SList<InvoiceItemDto>>(0);
                builder.AddComponentParameter(1, "Items", Invoice.Items);
                builder.AddComponentParameter(2, "ItemSize", 88f);
                builder.AddComponentParameter(3, "AllowItemSelection", true);
                // Passes the preselected list after select-all, otherwise the last selection
                // reported back by SList.
                builder.AddComponentParameter(4, "SelectedItems", SelectedItems);
                builder.AddComponentParameter(5, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<InvoiceItemDto>>(this, OnSelectedItemsChanged));
                builder.AddComponentParameter(6, "Class", "invoice-partial-void-list");
                builder.AddAttribute(7, "HeaderContent", headerContent);
                builder.AddAttribute(11, "ItemTemplate", itemTemplate);
                builder.CloseComponent();
            }

            // Emitted whether or not an invoice exists.
            builder.AddMarkupContent(39, Styles);
        }

		protected override async Task OnInitializedAsync()
		{
            await base.OnInitializedAsync();
			if (Invoice == null)
			{
				// No invoice to void items from, so navigate back to the invoice list and skip the
				// select-all handling.
				await ViewModel.GoToState(RegisterPortraitState.InvoiceList, true, null);
				return;
			}

            // Remove reads and deletes the flag in one step, so select-all applies once per flag.
            // The pattern "is true" matches only a boxed bool true, not for example the string
            // "true".
            if(ViewModel.InvoiceStateParameters?.Remove(SelectAllItemsStateParameter, out var selectAllItems) == true && selectAllItems is true)
            {
                SelectedItems = Invoice.Items.ToList();
            }
		}

		/// <summary>
		/// A null value becomes 0. With SummaryNumberOfDecimals 2, value 1234.5 and Currency "EUR"
		/// under en-US this gives "1,234.50 EUR". When Currency is empty, TrimEnd drops the
		/// trailing space and gives "1,234.50".
		/// </summary>
		private string FormatAmount(decimal? value) =>
			$"{(value ?? 0).ToString($"n{ViewModel.SummaryNumberOfDecimals}")} {ViewModel.Currency}".TrimEnd();

        private async Task OnSelectedItemsChanged(IEnumerable<InvoiceItemDto> selectedItems)
        {
            // ToList copies the incoming sequence into a list, so later reads do not enumerate the
            // caller's sequence again.
            SelectedItems = selectedItems.ToList();
            await OnChanged.InvokeAsync();
        }

		/// <summary>
		/// Null, empty and whitespace-only strings all map to "-".
		/// </summary>
		private static string ValueOrDash(string? value) => string.IsNullOrWhiteSpace(value) ? "-" : value;
	}
}
