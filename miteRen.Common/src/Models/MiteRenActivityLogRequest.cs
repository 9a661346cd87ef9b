/*
 * Carries client and server versions, VAT and FURS numbers, the last invoice number with a
 * nullable year, and a control number. Every string starts empty.
 */
namespace miteRen.Common.Models
{
    public class MiteRenActivityLogRequest
    {
        public string ClientVersion { get; set; } = string.Empty;
        public string ServerVersion { get; set; } = string.Empty;
        public string VATNumber { get; set; } = string.Empty;
        public string FursNumber { get; set; } = string.Empty;
        public string LastInvoiceNumber { get; set; } = string.Empty;
        public int? LastInvoiceYear { get; set; }
        public string ControlNumber { get; set; } = string.Empty;
    }
}
