/*
 * Holds one VAT line: the taxable base, the tax amount and the rate, under JSON names equal to the
 * property names.
 */
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class VatType
{
    [JsonPropertyName("TaxableAmount")]
    public decimal TaxableAmount { get; set; }

    [JsonPropertyName("TaxAmount")]
    public decimal TaxAmount { get; set; }

    [JsonPropertyName("TaxRate")]
    public decimal TaxRate { get; set; }
}
