/*
 * Holds invoices as a nullable enumerable or a nullable queryable, a selection list that starts
 * empty, and a separate Total.
 */
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Common.Models;

public class InvoiceListModel
{
    public IEnumerable<InvoiceDto>? InvoicesEnumerable { get; set; }
    public IQueryable<InvoiceDto>? InvoicesQueryable { get; set; }
    public IList<InvoiceDto> SelectedItems { get; set; } = new List<InvoiceDto>();
    public int Total { get; set; }
}
