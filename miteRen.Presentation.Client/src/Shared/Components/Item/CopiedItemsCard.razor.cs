/*
 * Supplies the code-behind for a card that lists invoice items copied from other documents. Only
 * items with a connected document type reach the markup, through ValidItems. Each item is shown
 * with number strings from the format helpers, whose decimal places come from parameters, and with
 * a title chosen by its connected document type. Voucher and advance items get an extra CSS class,
 * and a callback parameter lets the parent react to the copy click.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Document.Invoice;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Presentation.Client.Shared.Components.Item;

public partial class CopiedItemsCard : ComponentBase
{
    [Parameter, EditorRequired]
    public IReadOnlyList<InvoiceItemDto> Items { get; set; }
        = Array.Empty<InvoiceItemDto>();

    [Parameter]
    public string Currency { get; set; } = string.Empty;

    [Parameter]
    public int AmountNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public int QuantityNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public int DiscountNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public EventCallback OnCopyItemsClicked { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    /// <summary>
    /// Items is filtered and copied again on every read, so the markup only sees items with a
    /// connected document type; items without one are dropped silently.
    /// </summary>
    private IReadOnlyList<InvoiceItemDto> ValidItems => Items.Where(f => f.ConnectedDocumentType.HasValue).ToList();

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    private string FormatAmount(decimal? value)
    {
        // Null prints as zero, and the "n" format adds the current culture's group separators, so
        // with two decimals 1234.5 becomes "1,234.50" under en-US.
        return (value ?? 0).ToString($"n{AmountNumberOfDecimals}");
    }

    private string FormatQuantity(decimal? value)
    {
        return (value ?? 0).ToString($"n{QuantityNumberOfDecimals}");
    }

    private string FormatPercent(decimal? value)
    {
        // Follows the same rule as FormatAmount with its own decimal count, then appends " %", so
        // 10 with two decimals gives "10.00 %".
        return (value ?? 0).ToString($"n{DiscountNumberOfDecimals}") + " %";
    }

    private string FormatQuantityWithUnit(InvoiceItemDto item)
    {
        var quantity = FormatQuantity(item.Quantity);

        // The unit is appended only when it has visible characters; a null or blank unit leaves
        // just the number.
        if (!string.IsNullOrWhiteSpace(item.MeasurementUnit))
            return quantity + " " + item.MeasurementUnit;

        return quantity;
    }

    private static string ValueOrDash(string? value)
    {
        // Null, empty or whitespace-only text shows as "-".
        return string.IsNullOrWhiteSpace(value) ? "-" : value;
    }

    private string GetConnectedDocumentTitle(InvoiceItemDto item)
    {
        // Each listed document type gets its own localized title with the document number, while a
        // null type or any other value falls through to the short number text.
        return item.ConnectedDocumentType switch
        {
            miteRen.Common.Enumerations.ItemCopyDocumentType.ProformaInvoice
                => Loc.GetInvoicesInvoiceItemCopyDocumentProformaTitle(item.ConnectedDocumentNumber),

            miteRen.Common.Enumerations.ItemCopyDocumentType.CustomerOrder
                => Loc.GetInvoicesInvoiceItemCopyDocumentCustomerOrderTitle(item.ConnectedDocumentNumber),

            miteRen.Common.Enumerations.ItemCopyDocumentType.DeliveryNote
                => Loc.GetInvoicesInvoiceItemCopyDocumentDeliveryNoteTitle(item.ConnectedDocumentNumber),

            miteRen.Common.Enumerations.ItemCopyDocumentType.WorkOrder
                => Loc.GetInvoicesInvoiceItemCopyDocumentWorkOrderTitle(item.ConnectedDocumentNumber),

            miteRen.Common.Enumerations.ItemCopyDocumentType.ConsignmentNote
                => Loc.GetInvoicesInvoiceItemCopyDocumentConsignmentNoteTitle(item.ConnectedDocumentNumber),

            _ => Loc.GetInvoicesInvoiceItemCopyDocumentNumberShort(item.ConnectedDocumentNumber)
        };
    }

    private string GetItemClass(InvoiceItemDto item)
    {
        var classes = new List<string> { "items-card-item" };

        // Every item keeps the base class; vouchers and advances also get the disabled class, and
        // the classes are joined with spaces.
        if (item.IsVoucher || item.IsAdvance)
            classes.Add("items-card-item-disabled");

        return string.Join(" ", classes);
    }
}
