/*
 * Immutable display models built by CustomerDisplayReceiptService: one snapshot per receipt state
 * with its lines, totals and payment figures, and one item per document line.
 */
namespace miteRen.Presentation.Client.Services.CustomerDisplay;

public sealed class CustomerDisplayReceiptSnapshot
{
    public CustomerDisplayDocumentType DocumentType { get; init; }
    public IReadOnlyList<CustomerDisplayReceiptItem> Items { get; init; } = Array.Empty<CustomerDisplayReceiptItem>();
    public decimal InvoiceDiscountPercent { get; init; }
    public decimal InvoiceDiscountAmount { get; init; }
    public decimal Total { get; init; }
    /// <summary>
    /// Set only on completed invoices, from the given amount or the sum of payments.
    /// </summary>
    public decimal? AmountPaid { get; init; }
    public decimal ChangeDue { get; init; }
    /// <summary>
    /// Both snapshot builders in the service always set Currency, so this default applies only to
    /// other creators.
    /// </summary>
    public string Currency { get; init; } = "€";
    public CustomerDisplayReceiptState State { get; init; }
}

public sealed class CustomerDisplayReceiptItem
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public decimal Quantity { get; init; }
    public string MeasurementUnit { get; init; } = string.Empty;
    public decimal UnitPriceBeforeDiscount { get; init; }
    public decimal ItemDiscountPercent { get; init; }
    /// <summary>
    /// Holds only the row discounts taken after the header discount, not the header share.
    /// </summary>
    public decimal ItemDiscountAmount { get; init; }
    public decimal LineTotalBeforeDiscount { get; init; }
}
