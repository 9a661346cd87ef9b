/*
 * Pairs an invoice item with an optional, nullable total amount.
 */
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Core.Application.Client.Services;

public class PosDisplayItem
{
    public InvoiceItemDto ItemDto { get; set; }
    public decimal? TotalAmount { get; set; }
}
