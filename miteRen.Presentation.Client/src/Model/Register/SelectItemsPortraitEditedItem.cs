/*
 * Records one edited item: its code, its quantity before and after, the original items and the
 * edited result.
 */
namespace miteRen.Presentation.Client.Model.Register;

public class SelectItemsPortraitEditedItem
{
    public string ItemCode { get; set; } = string.Empty;

    public decimal OriginalQuantity { get; set; }

    public decimal Quantity { get; set; }

    /// <summary>
    /// Original 5 and new 3 give -2, so a negative value means the quantity fell.
    /// </summary>
    public decimal QuantityDelta => Quantity - OriginalQuantity;

    public List<RegisterInvoiceItem> OriginalItems { get; set; } = new();

    public RegisterInvoiceItem EditedItem { get; set; } = new();
}
