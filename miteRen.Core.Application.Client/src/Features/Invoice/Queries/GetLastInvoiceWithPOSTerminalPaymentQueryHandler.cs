/*
 * Answers GetLastInvoiceWithPOSTerminalPaymentQuery by opening a fresh DI scope, resolving
 * IInvoiceService from it and wrapping the service's answer in a successful Result. Because the
 * payload type is nullable, that answer may be null. Any exception is caught and turned into a
 * failed Result that carries only the exception message, so callers inspect the Result rather than
 * catching.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetLastInvoiceWithPOSTerminalPaymentQueryHandler : IRequestHandler<GetLastInvoiceWithPOSTerminalPaymentQuery, Result<InvoiceDto?>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetLastInvoiceWithPOSTerminalPaymentQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<InvoiceDto?>> Handle(GetLastInvoiceWithPOSTerminalPaymentQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The scope is disposed when Handle returns, after the awaited service call has
                // finished, so scoped dependencies of the service live for exactly this one query.
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                var data = await service.GetLastInvoiceWithPOSTerminalPayment(request, cancellationToken);

                return await Result<InvoiceDto?>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<InvoiceDto?>.FailureAsync(ex.Message);
            }
        }
    }
}
