/*
 * Holds one invoice's identifying numbers, namely id, internal number, year, invoice number,
 * premise and device, with non-null defaults.
 */
namespace miteRen.Common.DTOs.Document.Invoice;
public class InvoiceFiscalizationLookupDto
{
    public string Id { get; set; } = string.Empty;
    public string InternalInvoiceNumber { get; set; } = string.Empty;
    public int Year { get; set; }
    public int InvoiceNumber { get; set; }
    public string BusinessPremiseId { get; set; } = "";
    public string ElectronicDeviceId { get; set; } = "";
}
