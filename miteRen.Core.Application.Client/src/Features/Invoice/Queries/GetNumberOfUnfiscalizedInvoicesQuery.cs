/*
 * Defines a query for the number of unfiscalized invoices, filtered by cashier, premise and
 * device, together with its handler. The handler resolves IInvoiceService in a fresh DI scope per
 * call and returns the service's Result directly. Any exception thrown along the way becomes a
 * failed Result carrying the exception message.
 */
using System.Numerics;
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetNumberOfUnfiscalizedInvoicesQuery : IRequest<Result<int>>
    {
        /// <summary>
        /// No initializer here, so it is null unless set, while the premise and device ids default
        /// to empty.
        /// </summary>
        public string CashierId { get; set; }

        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;
    }

    public class GetNumberOfUnfiscalizedInvoicesQueryHandler : IRequestHandler<GetNumberOfUnfiscalizedInvoicesQuery, Result<int>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }
        public GetNumberOfUnfiscalizedInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<int>> Handle(GetNumberOfUnfiscalizedInvoicesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                // The service already returns a Result<int>, so it is passed through unchanged
                // instead of being wrapped with SuccessAsync. A failure reported by the service
                // therefore stays a failure.
                return await service.GetNumberOfUnfiscalizedInvoices(request, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result<int>.FailureAsync(ex.Message);
            }
        }
    }
}
