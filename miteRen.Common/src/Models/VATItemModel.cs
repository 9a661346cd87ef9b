/*
 * Pairs a VAT id with an item id, both given through the primary constructor.
 */
namespace miteRen.Common.Models;

public class VATItemModel(string vatId, string itemId)
{ 
    public string VATId { get; set; } = vatId;
    public string ItemId { get; set; } = itemId;
}
