/*
 * Pages invoices with skip and take; with the defaults of 0 and int.MaxValue it returns all
 * invoices from the start.
 */
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Core.Application.Client.Services;

public interface IInvoiceDataService
{
    Task<IEnumerable<InvoiceDto>> GetInvoices(int skip = 0, int take = int.MaxValue);
}
