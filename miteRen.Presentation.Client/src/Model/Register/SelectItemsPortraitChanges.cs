/*
 * Groups item changes into added, exchanged, deleted and edited lists, which all start empty, so a
 * new instance reports no changes.
 */
namespace miteRen.Presentation.Client.Model.Register;

public class SelectItemsPortraitChanges
{
    /// <summary>
    /// True if any one list has an entry; a single deleted item alone is enough.
    /// </summary>
    public bool HasChanges =>
        AddedItems.Count > 0 || ExchangeItems.Count > 0 || DeletedItems.Count > 0 || EditedItems.Count > 0;

    public List<RegisterInvoiceItem> AddedItems { get; set; } = new();

    public List<RegisterInvoiceItem> ExchangeItems { get; set; } = new();

    public List<RegisterInvoiceItem> DeletedItems { get; set; } = new();

    public List<SelectItemsPortraitEditedItem> EditedItems { get; set; } = new();
}
