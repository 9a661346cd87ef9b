/*
 * Describes one sales-book invoice in FURS JSON form. Optional fields are left out while null, and
 * the string fields named in JsonConverter attributes are length-checked on both read and write.
 * Tax data collects in TaxesPerSeller through AddTax, which hands the work to FURSTypes.AddTax.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class SalesBookInvoiceType
{
    /// <summary>
    /// Both members start non-null, so AddTax can add to the list at once. SalesBookIdentifier is
    /// also written unless a caller sets it to null, even though it carries WhenWritingNull.
    /// </summary>
    public SalesBookInvoiceType()
    {
        SalesBookIdentifier = new SalesBookIdentifierType();
        TaxesPerSeller = new List<InvoiceTaxesPerSeller>();
    }

    [JsonPropertyName("BusinessPremiseID")]
    [JsonConverter(typeof(BusinessPremiseIdMinMaxLengthCheckConverter))]
    public string BusinessPremiseId { get; set; } = string.Empty;

    /// <summary>
    /// WhenWritingNull drops the field while it is null, which is the default; a set value
    /// passes through the 1–20 length check.
    /// </summary>
    [JsonPropertyName("CustomerVATNumber")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(CustomerVatNumberMinMaxLengthCheckConverter))]
    public string CustomerVatNumber { get; set; }

    [JsonPropertyName("InvoiceAmount")]
    public decimal InvoiceAmount { get; set; }

    [JsonPropertyName("IssueDate")]
    public DateTime IssueDate { get; set; }

    [JsonPropertyName("PaymentAmount")]
    public decimal PaymentAmount { get; set; }

    /// <summary>
    /// The reference lists stay null unless assigned, so by default they are left out of the JSON.
    /// </summary>
    [JsonPropertyName("ReferenceInvoice")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<SalesBookInvoiceReferenceInvoice> ReferenceInvoice { get; set; }

    [JsonPropertyName("ReferenceSalesBook")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<SalesBookInvoiceReferenceSalesBook> ReferenceSalesBook { get; set; }

    /// <summary>
    /// Nullable, so an unset returns amount is omitted instead of being written as 0.
    /// </summary>
    [JsonPropertyName("ReturnsAmount")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? ReturnsAmount { get; set; }

    [JsonPropertyName("SalesBookIdentifier")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public SalesBookIdentifierType SalesBookIdentifier { get; set; }

    [JsonPropertyName("SpecialNotes")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(InvoiceSpecialNotesMinMaxLengthCheckConverter))]
    public string SpecialNotes { get; set; }

    /// <summary>
    /// Not marked WhenWritingNull, so it is always written, even as an empty array.
    /// </summary>
    [JsonPropertyName("TaxesPerSeller")]
    public List<InvoiceTaxesPerSeller> TaxesPerSeller { get; set; }

    [JsonPropertyName("TaxNumber")]
    public string TaxNumber { get; set; } = string.Empty;

    /// <summary>
    /// rate and taxAmount default to 0 and count only for VAT and flat-rate types. For example,
    /// AddTax(TaxType.VAT, 100, 9.5m, 9.5m) appends one VatType entry to the group whose seller
    /// number is null.
    /// </summary>
    public void AddTax(TaxType taxType, decimal taxableAmount, decimal rate = 0, decimal taxAmount = 0, long? sellerTaxNumber = null)
    {
        FURSTypes.AddTax(TaxesPerSeller, taxType, taxableAmount, rate, taxAmount, sellerTaxNumber);
    }
}
