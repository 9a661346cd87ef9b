/*
 * Defines the query behind a paged invoice list, together with its handler. The query carries
 * optional paging through Skip and Take, an optional year and numeric invoice number, premise and
 * device ids, flags for unfiscalized and unsynchronized invoices, and a free-text search. How
 * these combine is decided by IInvoiceService.GetPagedInvoices. The handler resolves that service
 * in a new DI scope per call, wraps its InvoiceListModel in a successful Result, and turns any
 * exception into a failed Result with the message.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetPagedInvoicesQuery : IRequest<Result<InvoiceListModel>>
    {
        /// <summary>
        /// Nullable so a sender can leave paging unset. The handler forwards the whole query
        /// unchanged.
        /// </summary>
        public int? Skip { get; set; }

        public int? Take { get; set; }

        public int? Year { get; set; }

        /// <summary>
        /// Numeric here, while the FURS log query takes the invoice number as a string.
        /// </summary>
        public int? InvoiceNumber { get; set; }

        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;

        public bool Unfiscalized { get; set; } = false;

        public bool Unsynchronized { get; set; } = false;

        public string SearchQuery { get; set; } = string.Empty;
    }

    public class GetPagedInvoicesQueryHandler : IRequestHandler<GetPagedInvoicesQuery, Result<InvoiceListModel>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetPagedInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<InvoiceListModel>> Handle(GetPagedInvoicesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                var data = await service.GetPagedInvoices(request, cancellationToken);

                return await Result<InvoiceListModel>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<InvoiceListModel>.FailureAsync(ex.Message);
            }
        }
    }
}
