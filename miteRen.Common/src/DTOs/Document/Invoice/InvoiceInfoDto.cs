/*
 * Pairs an invoice's year and number with its payment count.
 */
namespace miteRen.Common.DTOs.Document.Invoice;
public class InvoiceInfoDto
{
    public int Year { get; set; }
    public int InvoiceNumber { get; set; }
    public int PaymentCount { get; set; }
}
