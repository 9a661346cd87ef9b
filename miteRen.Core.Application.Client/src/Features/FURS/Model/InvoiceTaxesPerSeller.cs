/*
 * Holds one seller's tax figures for the invoice JSON. Each property carries an explicit JSON
 * name, some cased differently from the C# name, such as Vat written as VAT. All of them are
 * nullable and skipped while null, so an unset figure leaves its key out instead of writing null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// Taxes of one seller; FURSTypes.AddTax fills it, and members left null are omitted.
/// </summary>
public class InvoiceTaxesPerSeller
{
    [JsonPropertyName("SellerTaxNumber"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? SellerTaxNumber { get; set; }

    /// <summary>
    /// Null omits the key, but an empty list is still written as an empty array.
    /// </summary>
    [JsonPropertyName("VAT"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<VatType>? Vat { get; set; }

    [JsonPropertyName("FlatRateCompensation"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<FlatRateCompensationType>? FlatRateCompensation { get; set; }

    /// <summary>
    /// Only null is omitted; an amount of zero is still written.
    /// </summary>
    [JsonPropertyName("OtherTaxesAmount"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? OtherTaxesAmount { get; set; }

    [JsonPropertyName("ExemptVATTaxableAmount"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? ExemptVatTaxableAmount { get; set; }

    [JsonPropertyName("ReverseVATTaxableAmount"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? ReverseVatTaxableAmount { get; set; }

    [JsonPropertyName("NontaxableAmount"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? NontaxableAmount { get; set; }

    [JsonPropertyName("SpecialTaxRulesAmount"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? SpecialTaxRulesAmount { get; set; }
}
