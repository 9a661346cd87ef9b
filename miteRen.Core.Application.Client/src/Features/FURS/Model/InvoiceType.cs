/*
 * Describes the invoice body of a fiscalization request, along with the identifier and reference
 * types it uses, each mapped to a fixed JSON property name. Optional members are nullable or
 * reference types tagged to be omitted when null, so leaving them unset drops them from the
 * payload. The amounts, TaxNumber, IssueDateTime and the identifier carry no such tag. Several
 * string members are written through converters named for min/max length checks. Tax lines are
 * added through AddTax, which passes this body's TaxesPerSeller list on to FURSTypes.AddTax.
 */
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public class InvoiceType
    {
        /// <summary>
        /// Fills defaults so that a fresh body has numbering structure C, an empty identifier
        /// object, an empty ProtectedId and an empty tax list instead of nulls. ReferenceInvoice,
        /// ReferenceSalesBook, CustomerVatNumber and SpecialNotes stay null and are therefore
        /// omitted from the output.
        /// </summary>
        public InvoiceType(InvoiceRequest request)
        {
            Request = request;
            NumberingStructure = NumberingStructure.C;
            InvoiceIdentifier = new IdentifierType();
            ProtectedId = string.Empty;
            TaxesPerSeller = new List<InvoiceTaxesPerSeller>();
        }

        /// <summary>
        /// Back-reference to the owning request. JsonIgnore keeps it out of the output, which also
        /// stops serialization from looping through request, body and request again.
        /// </summary>
        [JsonIgnore]
        public InvoiceRequest Request { get; set; }

        [JsonPropertyName("ForeignOperator"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public bool? ForeignOperator { get; set; }

        [JsonPropertyName("InvoiceAmount")]
        public decimal InvoiceAmount { get; set; }

        [JsonPropertyName("NumberingStructure")]
        public NumberingStructure NumberingStructure { get; set; }

        [JsonPropertyName("OperatorTaxNumber"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public long? OperatorTaxNumber { get; set; }

        [JsonPropertyName("InvoiceIdentifier")]
        public IdentifierType InvoiceIdentifier { get; set; }

        /// <summary>
        /// Unlike the optional strings, this one has no null condition. It is written even when it
        /// still holds its empty default, and it goes through its length-check converter.
        /// </summary>
        [JsonPropertyName("ProtectedID")]
        [JsonConverter(typeof(ProtectedIdMinMaxLengthCheckConverter))]
        public string ProtectedId { get; set; }

        [JsonPropertyName("PaymentAmount")]
        public decimal PaymentAmount { get; set; }

        [JsonPropertyName("ReferenceInvoice"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<InvoiceReferenceInvoice> ReferenceInvoice { get; set; }
        
        [JsonPropertyName("ReferenceSalesBook"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<InvoiceReferenceSalesBook> ReferenceSalesBook { get; set; }
        
        [JsonPropertyName("IssueDateTime")]
        public DateTime IssueDateTime { get; set; }

        [JsonPropertyName("TaxesPerSeller")]
        public List<InvoiceTaxesPerSeller> TaxesPerSeller { get; set; }

        [JsonPropertyName("CustomerVATNumber"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(CustomerVatNumberMinMaxLengthCheckConverter))]
        public string CustomerVatNumber { get; set; }

        [JsonPropertyName("TaxNumber")]
        public long TaxNumber { get; set; }

        /// <summary>
        /// Nullable so that the property can be left out entirely. With a non-null value of 0 it
        /// would still be written.
        /// </summary>
        [JsonPropertyName("ReturnsAmount"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public decimal? ReturnsAmount { get; set; }

        [JsonPropertyName("SubsequentSubmit"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public bool? SubsequentSubmit { get; set; }

        [JsonPropertyName("SpecialNotes"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(InvoiceSpecialNotesMinMaxLengthCheckConverter))]
        public string SpecialNotes { get; set; }

        /// <summary>
        /// Rate and taxAmount default to 0 and sellerTaxNumber to null when omitted. Everything
        /// beyond forwarding happens in FURSTypes.AddTax, which is passed this body's
        /// TaxesPerSeller list.
        /// </summary>
        public void AddTax(TaxType taxType, decimal taxableAmount, decimal rate = 0, decimal taxAmount = 0, long? sellerTaxNumber = null)
        {
            FURSTypes.AddTax(this.TaxesPerSeller, taxType, taxableAmount, rate, taxAmount, sellerTaxNumber);
        }
    }

    /// <summary>
    /// Three string parts identifying an invoice. Each defaults to empty and is serialized through
    /// its own length-check converter. The same type serves the invoice itself and invoices it
    /// references.
    /// </summary>
    public class IdentifierType
    {
        [JsonPropertyName("ElectronicDeviceID")]
        [JsonConverter(typeof(ElectronicDeviceIdMinMaxLengthCheckConverter))]
        public string ElectronicDeviceId { get; set; } = string.Empty;

        [JsonPropertyName("BusinessPremiseID")]
        [JsonConverter(typeof(BusinessPremiseIdMinMaxLengthCheckConverter))]
        public string BusinessPremiseId { get; set; } = string.Empty;

        [JsonPropertyName("InvoiceNumber")]
        [JsonConverter(typeof(InvoiceNumberMinMaxLengthCheckConverter))]
        public string InvoiceNumber { get; set; } = string.Empty;
    }

    /// <summary>
    /// Points to an earlier invoice by its issue time and identifier. The identifier is created up
    /// front, so callers can fill its fields without creating it first.
    /// </summary>
    public class InvoiceReferenceInvoice
    {
        [JsonPropertyName("ReferenceInvoiceIssueDateTime")]
        public DateTime ReferenceInvoiceIssueDateTime { get; set; }

        [JsonPropertyName("ReferenceInvoiceIdentifier")]
        public IdentifierType ReferenceInvoiceIdentifier { get; set; } = new IdentifierType();
    }

    /// <summary>
    /// Points to a sales book entry by issue date and a SalesBookIdentifierType. The identifier is
    /// also pre-created.
    /// </summary>
    public class InvoiceReferenceSalesBook
    {
        [JsonPropertyName("ReferenceSalesBookIssueDate")]
        public DateTime ReferenceSalesBookIssueDate { get; set; }

        [JsonPropertyName("ReferenceSalesBookIdentifier")]
        public SalesBookIdentifierType ReferenceSalesBookIdentifier { get; set; } = new SalesBookIdentifierType();
    }
}
