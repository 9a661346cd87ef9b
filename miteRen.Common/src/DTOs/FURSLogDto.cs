/*
 * Log record of one FURS exchange for an invoice: company, device, premises and invoice
 * identifiers, the returned ZOI and EOR, any error, the raw request and timing. The constructor
 * gives each new instance an Id from GuidHelper.GetUUID. FormattedRequestJson returns the stored
 * request in indented form.
 */
using System.Text.Json;
using System.Xml;



using miteRen.Common.Utils;

namespace miteRen.Common.DTOs;

public class FURSLogDto
{
    /// <summary>
    /// Each log object has its own options. FormattedRequestJson uses them to indent re-serialized
    /// JSON.
    /// </summary>
    private readonly JsonSerializerOptions Options = new() { WriteIndented = true };

    public FURSLogDto()
    {
        // Runs after the property initializer, so this generated value replaces the empty default
        // Id.
        Id = GuidHelper.GetUUID();
    }
        
    public string Id { get; set; } = string.Empty;

    public string InvoiceId { get; set; } = string.Empty;

    public string CompanyId { get; set; } = string.Empty;

    public string ElectronicDeviceId { get; set; } = string.Empty;

    public string BuisnessPremiseId { get; set; } = string.Empty;

    public string VATNumber { get; set; } = string.Empty;

    public string InternalInvoiceNumber { get; set; } = string.Empty;

    public string InvoiceNumber { get; set; } = string.Empty;

    public string InvoiceZOI { get; set; } = string.Empty;

    public string InvoiceEOR { get; set; } = string.Empty;

    public string ErrorCode { get; set; } = string.Empty;

    public string ErrorMessage { get; set; } = string.Empty;

    public string RequestJson { get; set; } = string.Empty;

    public string FormattedRequestJson
    {
        get
        {
            if (string.IsNullOrEmpty(RequestJson))
                return string.Empty;

            // The prefix check is exact and case-sensitive, so only text that starts with "<?xml"
            // takes the XML path. All other text is parsed as JSON, and text that is neither XML
            // nor JSON throws when the property is read.
            if (RequestJson.StartsWith("<?xml"))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(RequestJson);

                // Create a StringWriter to hold the output
                using (var stringWriter = new StringWriter())
                using (var xmlTextWriter = new XmlTextWriter(stringWriter) { Formatting = Formatting.Indented })
                {
                    // Write the XML document with indentation to the StringWriter
                    xmlDoc.WriteTo(xmlTextWriter);

                    return stringWriter.ToString();
                }
            }

            // Parsing into a JsonElement and serializing it again keeps the content and changes
            // only the layout.
            var json = JsonSerializer.Deserialize<JsonElement>(RequestJson);
            return JsonSerializer.Serialize(json, Options);
        }
    }

    public string MessageId { get; set; } = string.Empty;

    public DateTime? When { get; set; }

    public bool Test { get; set; }

    public string OperatorVATNumber { get; set; } = string.Empty;

    public int? InvoiceYear { get; set; }

    public DateTime? InvoiceDate { get; set; }

    public decimal? InvoiceAmount { get; set; }

    /// <summary>
    /// Duration
    /// </summary>
    public decimal? DurationMsec { get; set; }

}
