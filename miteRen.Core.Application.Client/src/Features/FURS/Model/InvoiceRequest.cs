/*
 * Builds the request payload for fiscalization. Each instance gets a Header with a fresh GUID
 * message id and the local current time, and carries either an Invoice or a SalesBookInvoice body.
 * Whichever body is null is left out of the JSON. Properties marked JsonIgnore travel with the
 * object but are never serialized. InvoiceRequestWrapper only holds a request in a read-only
 * property.
 */
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public class InvoiceRequest
    {
        [JsonIgnore]
        public string CertAlias { get; set; } = string.Empty;

        [JsonIgnore]
        public string IntStevilka { get; set; } = string.Empty;

        /// <summary>
        /// Writing new InvoiceRequest() binds to this overload rather than to the one with the
        /// optional bool, so Invoice and SalesBookInvoice both stay null until the caller sets one.
        /// </summary>
        public InvoiceRequest()
        {
            Header = new Header
            {
                MessageId = Guid.NewGuid().ToString(),
                DateTime = DateTime.Now
            };
            IntStevilka = "";
        }

        public InvoiceRequest(bool salesBook = false)
        {
            Header = new Header
            {
                MessageId = Guid.NewGuid().ToString(),
                DateTime = DateTime.Now
            };
            IntStevilka = "";

            // Exactly one body is created. InvoiceType is given this request so it can reach back
            // to it through its ignored Request property.
            if (salesBook)
                SalesBookInvoice = new SalesBookInvoiceType();
            else
                Invoice = new InvoiceType(this);
        }

        [JsonIgnore]
        public int IntLeto { get; set; }
        [JsonIgnore]
        public int IntTip { get; set; }

        [JsonPropertyName("Invoice"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public InvoiceType Invoice { get; set; }

        [JsonPropertyName("Header")]
        public Header Header { get; set; }

        [JsonPropertyName("SalesBookInvoice"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SalesBookInvoiceType SalesBookInvoice { get; set; }
    }
    public class InvoiceRequestWrapper
    {
        public InvoiceRequestWrapper(InvoiceRequest invoiceRequest) 
            => InvoiceRequest = invoiceRequest;
        public InvoiceRequest InvoiceRequest { get; }
    }
}
