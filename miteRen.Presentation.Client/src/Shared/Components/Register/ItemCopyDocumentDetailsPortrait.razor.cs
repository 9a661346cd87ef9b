/*
 * Shows one document chosen for item copying. It builds a localized title from the document type
 * and number, formats the date and amounts, and wraps the document's customer fields in a
 * LegalPersonDto for display.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class ItemCopyDocumentDetailsPortrait : ComponentBase
{
    [Parameter, EditorRequired] public ItemCopyDocumentDto Document { get; set; } = null!;
    [Parameter, EditorRequired] public IReadOnlyList<InvoiceItemDto> Items { get; set; } = Array.Empty<InvoiceItemDto>();
    [Parameter] public string Currency { get; set; } = string.Empty;
    [Parameter] public int AmountNumberOfDecimals { get; set; } = 2;
    [Parameter] public int QuantityNumberOfDecimals { get; set; } = 2;
    [Parameter] public int DiscountNumberOfDecimals { get; set; } = 2;

    /// <summary>
    /// A new LegalPersonDto is built on each access from the Document's current customer fields.
    /// </summary>
    private LegalPersonDto DocumentLegalPerson => new()
    {
        Id = Document.DocumentCustomerId,
        Name = Document.DocumentCustomerName,
        Address = Document.DocumentCustomerAddress,
        VatNumber = Document.DocumentCustomerVAT
    };

    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    private string GetDocumentTitle()
    {
        string number = FormatDocumentNumber(Document);
        // Any type without its own title falls back to the short number label.
        return Document.DocumentType switch
        {
            ItemCopyDocumentType.ProformaInvoice => Loc.GetInvoicesInvoiceItemCopyDocumentProformaTitle(number),
            ItemCopyDocumentType.CustomerOrder => Loc.GetInvoicesInvoiceItemCopyDocumentCustomerOrderTitle(number),
            ItemCopyDocumentType.DeliveryNote => Loc.GetInvoicesInvoiceItemCopyDocumentDeliveryNoteTitle(number),
            ItemCopyDocumentType.WorkOrder => Loc.GetInvoicesInvoiceItemCopyDocumentWorkOrderTitle(number),
            ItemCopyDocumentType.ConsignmentNote => Loc.GetInvoicesInvoiceItemCopyDocumentConsignmentNoteTitle(number),
            _ => Loc.GetInvoicesInvoiceItemCopyDocumentNumberShort(number),
        };
    }

    /// <summary>
    /// Uses the current culture's short date format, or "-" when the document has no date.
    /// </summary>
    private string FormatDate() => Document.DocumentDate?.ToShortDateString() ?? "-";

    /// <summary>
    /// The "n" format adds group separators and fixes the decimal count; for example, 1234.5 with 2
    /// decimals becomes "1,234.50" under an en-US culture.
    /// </summary>
    private string FormatAmount(decimal value) => value.ToString($"n{AmountNumberOfDecimals}");

    /// <summary>
    /// Number "15" with year 24 gives "15.24", and with no year it gives "15".
    /// </summary>
    private static string FormatDocumentNumber(ItemCopyDocumentDto document)
        => document.DocumentYear is null
            ? document.DocumentNumber
            : $"{document.DocumentNumber}.{document.DocumentYear}";
}
