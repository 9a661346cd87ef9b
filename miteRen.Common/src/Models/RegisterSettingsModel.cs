/*
 * Holds a nullable legal person id, that person's name and a ledger account; ToString serializes
 * the object to JSON.
 */
using System.Text.Json;

namespace miteRen.Common.Models;

[Serializable]
public class RegisterSettingsModel
{
    public int? LegalPersonId { get; set; }
    public string LegalPersonName { get; set; } = string.Empty;
    public string LedgerAccount { get; set; } = string.Empty;

    public override string ToString()
    {
        return JsonSerializer.Serialize(this);
    }
}
