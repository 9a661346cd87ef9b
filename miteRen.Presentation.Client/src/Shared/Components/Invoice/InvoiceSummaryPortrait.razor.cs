/*
 * Renders the portrait invoice summary as a card list inside a div, followed by an inline style
 * block. A cascaded RegisterInvoiceViewModel supplies the items, currency and decimal settings for
 * the cards and handles every card action. Adding an item switches the view model to the invoice
 * item state, while edit and remove pass the item on as a RegisterInvoiceItem. ViewModel must be
 * cascaded before the first render, because the card builder reads it without a null check.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Shared.Components.Description;
using miteRen.Presentation.Client.Shared.Components.Item;
using miteRen.Presentation.Client.Shared.Components.Summary;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public class InvoiceSummaryPortrait : ComponentBase
{
    /// <summary>
    /// CSS for the card list padding and card icons, emitted as raw markup after the div so the
    /// rules reach the cards rendered here.
    /// </summary>
    private const string Styles =
        "<style>\r\n    .invoice-summary-cardlist {\r\n        padding-top: 16px;\r\n    }\r\n\r\n    .scard-icon {\r\n        flex: 0 1 !important;\r\n    }\r\n\r\n    .card-action-icon {\r\n        margin-right: 10px;\r\n    }\r\n</style>";

    [CascadingParameter]
    public RegisterInvoiceViewModel ViewModel { get; set; }

    /// <summary>
    /// Sequence numbers 0 to 4 are fixed literals, so the renderer can match the div, list and
    /// style block across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<SCardList>(1);
        builder.AddComponentParameter(2, "Class", "invoice-summary-cardlist");
        // BuildCards is handed over as the list's ChildContent delegate and numbers its own frames
        // from 0, separate from this method.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildCards);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(4, Styles);
    }

    /// <summary>
    /// Cards are emitted in order: party, description, items, optional copied items, then summary.
    /// Sequences 12 to 18 stay reserved for the conditional card, so the summary keeps 19 whether
    /// or not it appears.
    /// </summary>
    private void BuildCards(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LegalPersonCard>(0);
        builder.CloseComponent();

        builder.OpenComponent<DescriptionCard>(1);
        builder.CloseComponent();

        builder.OpenComponent<ItemsCard>(2);
        builder.AddComponentParameter(3, "Items", ViewModel.GetDocumentItems());
        builder.AddComponentParameter(4, "Currency", ViewModel.Currency);
        builder.AddComponentParameter(5, "AmountNumberOfDecimals", ViewModel.SummaryNumberOfDecimals);
        // When CommonParameters is null, both quantity and discount decimals fall back to 2.
        builder.AddComponentParameter(6, "QuantityNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2);
        builder.AddComponentParameter(7, "DiscountNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2);
        builder.AddComponentParameter(8, "OnAddItemClicked", EventCallback.Factory.Create(this, OnAddItemClicked));
        builder.AddComponentParameter(9, "OnEditItemClicked", EventCallback.Factory.Create<InvoiceItemDto>(this, OnEditItemClicked));
        builder.AddComponentParameter(10, "OnRemoveItemClicked", EventCallback.Factory.Create<InvoiceItemDto>(this, OnRemoveItemClicked));
        // Copying is offered through the separate CopiedItemsCard below, so the items card hides
        // its own copy control.
        builder.AddComponentParameter(11, "CopyItemsVisible", false);
        builder.CloseComponent();

        // Both conditions must hold: copying allowed by parameters and at least one connected
        // document. The card gets the same item list as the items card.
        if (ViewModel.ParameterLoader.AllowsItemCopy && ViewModel.Document.HasConnectedDocuments)
        {
            builder.OpenComponent<CopiedItemsCard>(12);
            builder.AddComponentParameter(13, "Items", ViewModel.GetDocumentItems());
            builder.AddComponentParameter(14, "Currency", ViewModel.Currency);
            builder.AddComponentParameter(15, "AmountNumberOfDecimals", ViewModel.SummaryNumberOfDecimals);
            builder.AddComponentParameter(16, "QuantityNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2);
            builder.AddComponentParameter(17, "DiscountNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2);
            builder.AddComponentParameter(18, "OnCopyItemsClicked", EventCallback.Factory.Create(this, OnCopyItemsClicked));
            builder.CloseComponent();
        }

        builder.OpenComponent<SummaryCard>(19);
        builder.AddComponentParameter(20, "AllowDiscountChange", true);
        builder.CloseComponent();
    }

    private async Task OnAddItemClicked()
    {
        await ViewModel.GoToState(RegisterPortraitState.invoice_item, true);
    }

    private async Task OnCopyItemsClicked()
    {
        await ViewModel.CopyItemsRequest();
    }

    private async Task OnRemoveItemClicked(InvoiceItemDto item)
    {
        // The cast throws InvalidCastException if the card passes a DTO that is not a
        // RegisterInvoiceItem.
        await ViewModel.RemoveItem((RegisterInvoiceItem)item);
    }

    private async Task OnEditItemClicked(InvoiceItemDto item)
    {
        await ViewModel.ShowItemEditDialog((RegisterInvoiceItem)item);
    }

    private async Task OnUseVoucherClicked()
    {
        await ViewModel.UseVoucherRequest(null);
    }
}
