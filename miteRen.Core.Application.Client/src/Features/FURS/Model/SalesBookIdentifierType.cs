using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// Identifies a sales-book invoice by its invoice, set and serial number.
/// </summary>
public class SalesBookIdentifierType
{
    [JsonPropertyName("InvoiceNumber")]
    [JsonConverter(typeof(InvoiceNumberMinMaxLengthCheckConverter))]
    public string InvoiceNumber { get; set; } = string.Empty;

    [JsonPropertyName("SetNumber")]
    public string SetNumber { get; set; } = string.Empty;

    [JsonPropertyName("SerialNumber")]
    public string SerialNumber { get; set; } = string.Empty;
}
