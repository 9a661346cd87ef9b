using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// FURS answer to an invoice: the EOR in UniqueInvoiceID, or an Error when the invoice was refused.
/// </summary>
public class InvoiceResponse
{
    [JsonPropertyName("Header")]
    public Header? Header { get; set; }

    [JsonPropertyName("UniqueInvoiceID")]
    public string UniqueInvoiceId { get; set; } = string.Empty;

    [JsonPropertyName("Error"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ErrorType? Error { get; set; }
}
