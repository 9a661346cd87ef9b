/*
 * Fetches invoices through MediatR by sending a GetInvoicesQuery, then drains the asynchronous
 * result stream into an in-memory list.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Infrastructure.Client.Services.Invoice
{
    public class InvoiceDataService : IInvoiceDataService
    {
        private readonly IMediator Mediator;

        public InvoiceDataService(IMediator mediator)
        {
            this.Mediator = mediator;
        }

        public async Task<IEnumerable<InvoiceDto>> GetInvoices(int skip = 0, int take = int.MaxValue)
        {
            var invoicesList = new List<InvoiceDto>();
            // The minimum and maximum dates leave no date outside the range, so skip and take are
            // the paging controls.
            var query = new GetInvoicesQuery() { DateFrom = DateTime.MinValue, DateTo = DateTime.MaxValue, Skip = skip, Take = take};
            var result = await Mediator.Send(query);
            // When Data is null, an empty list is returned rather than null.
            if (result.Data != null)
            {
                await foreach (var invoice in result.Data)
                {
                    invoicesList.Add(invoice);
                }
            }
            return invoicesList;
        }
    }
}
