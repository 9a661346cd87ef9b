/*
 * A MediatR handler for the unfiscalized-invoice query. It opens a fresh DI scope for each
 * request, resolves the invoice service there and passes the whole query object on. The returned
 * invoices, or any exception, are wrapped in a Result.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    /// <summary>
    /// Returns the unfiscalized invoices themselves, using the same filter fields as the count
    /// query. CashierId stays null unless set.
    /// </summary>
    public class GetUnfiscalizedInvoicesQuery : IRequest<Result<IEnumerable<InvoiceDto>>>
    {
        public string CashierId { get; set; }

        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;
    }

    public class GetUnfiscalizedInvoicesQueryHandler : IRequestHandler<GetUnfiscalizedInvoicesQuery, Result<IEnumerable<InvoiceDto>>>
    {
        /// <summary>
        /// A scope factory is held rather than the service itself, so the scoped services used by
        /// one query are created and disposed within that call.
        /// </summary>
        public IServiceScopeFactory ServiceScopeFactory { get; }
        public GetUnfiscalizedInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<IEnumerable<InvoiceDto>>> Handle(GetUnfiscalizedInvoicesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The using declaration disposes the scope when Handle returns. That happens after
                // the awaited service call, so the service stays alive for the whole query.
                using var scope = ServiceScopeFactory.CreateScope();
                // GetRequiredService throws if IInvoiceService is not registered, and the catch
                // below turns that into a failure result.
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                // The cancellation token is passed through, so a cancelled query also ends in the
                // catch as a failure, not as a thrown exception.
                var data = await service.GetUnfiscalizedInvoices(request, cancellationToken);

                return await Result<IEnumerable<InvoiceDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                // Any exception becomes a failure result that keeps only the message.
                return await Result<IEnumerable<InvoiceDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
