/*
 * Defines a query for invoices returned by a remote search, together with its handler. The handler
 * collects the service's async stream into a list. Unlike the other invoice handlers here, it
 * returns the bare sequence with no Result wrapper and no try/catch, so exceptions from the
 * service or from enumeration reach the caller.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetRemoteInvoicesQuery : IRequest<IEnumerable<InvoiceDto>>
    {
        /// <summary>
        /// DateFrom and DateTo default to the smallest and largest DateTime values, so a sender
        /// that sets neither asks for the widest possible range.
        /// </summary>
        public DateTime DateFrom { get; set; } = DateTime.MinValue;

        public DateTime DateTo { get; set; } = DateTime.MaxValue;

        public bool IgnoreCreatedBy { get; set; } = false;

        public bool ReturnOtherRegisters { get; set; } = false;

        public string SeachQuery { get; set; } = string.Empty;
    }

    public class GetRemoteInvoicesQueryHandler : IRequestHandler<GetRemoteInvoicesQuery, IEnumerable<InvoiceDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetRemoteInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<IEnumerable<InvoiceDto>> Handle(GetRemoteInvoicesQuery request, CancellationToken cancellationToken)
        {
            var invoices = new List<InvoiceDto>();

            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                // The stream is consumed with await foreach inside the using block, so every item
                // is read while the scoped service is still alive, and the finished list is
                // returned only after that.
                var result = service.SearchRemoteInvoices(request, cancellationToken);

                await foreach (var item in result)
                {
                    invoices.Add(item);
                }

                return await Task.FromResult(invoices);
            }
        }
    }
}
