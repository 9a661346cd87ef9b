/*
 * Holds one VAT rate's totals for an invoice: rate, amount, base and VAT amount.
 */
namespace miteRen.Common.DTOs.Document.Invoice;
public class InvoiceTaxDto
{
    public string RateId { get; set; } = string.Empty;
    public decimal? Rate { get; set; }
    /// <summary>
    /// A null Rate gives just "%". A rate of 22 gives "22%", and a stored 22.00 keeps its scale as
    /// "22.00%".
    /// </summary>
    public string RateString { get => $"{Rate}%"; }
    public decimal? Amount { get; set; }
    public decimal? Base { get; set; }
    public decimal? VATAmount { get; set; }
}
