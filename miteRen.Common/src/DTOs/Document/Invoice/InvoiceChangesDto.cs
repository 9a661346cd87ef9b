/*
 * Holds one payment-change record, linked to its invoice by InvoiceId and to its payment by
 * PaymentId. Every string defaults to empty, and Amount may be null.
 */
namespace miteRen.Common.DTOs.Document.Invoice;

/// <summary>
/// A recorded change of an invoice's payments; Sequence 0 holds the original payments.
/// </summary>
public class InvoiceChangesDto
{
    public string Id { get; set; } = string.Empty;
    public string PaymentId { get; set; } = string.Empty;
    public string PaymentMethod { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public decimal? Amount { get; set; }
    public int Sequence { get; set; }
    public string Reason { get; set; } = string.Empty;
    public string Tag { get; set; } = string.Empty;
    public string CardNumber { get; set; } = string.Empty;
    /// <summary>
    /// Set to DateTime.Now when the object is constructed, so unless it is assigned it holds local
    /// time, not UTC.
    /// </summary>
    public DateTime ChangeTime { get; set; } = DateTime.Now;
    public bool Confirmed { get; set; }
    public string InvoiceId { get; set; } = string.Empty;
}
