/*
 * Holds one flat-rate compensation entry: the amount, its rate and the taxable base, under JSON
 * names equal to the property names.
 */
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class FlatRateCompensationType
{
    [JsonPropertyName("FlatRateAmount")]
    public decimal FlatRateAmount { get; set; }

    [JsonPropertyName("FlatRateRate")]
    public decimal FlatRateRate { get; set; }

    [JsonPropertyName("FlatRateTaxableAmount")]
    public decimal FlatRateTaxableAmount { get; set; }
}
