/*
 * Wraps a list of VAT and item id pairs that starts empty, and ToString renders the object as
 * JSON.
 */
using System.Text.Json;

namespace miteRen.Common.Models;

[Serializable]
public class LoyalityPointsVATItemModel
{
    public List<VATItemModel> VATItem { get; set; } = [];

    public override string ToString()
    {
        return JsonSerializer.Serialize(this);
    }
}
