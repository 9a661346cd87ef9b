/*
 * Defines a query that counts draft invoices, filtered by current invoice id, optional year,
 * cashier and premise and device ids, together with its handler. The handler creates a DI scope
 * per call, resolves IInvoiceService, and wraps the returned count in a successful Result. Any
 * exception becomes a failed Result holding only the exception message, so a count of 0 in a
 * failed Result means nothing.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetNumberOfDraftInvoicesQuery : IRequest<Result<int>>
    {
        /// <summary>
        /// Has no initializer, unlike the premise and device ids, so this and CashierId are null
        /// unless the sender sets them.
        /// </summary>
        public string CurrentInvoiceId { get; set; }

        public int? Year { get; set; }

        public string CashierId { get; set; }

        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;
    }

    public class GetNumberOfDraftInvoicesQueryHandler : IRequestHandler<GetNumberOfDraftInvoicesQuery, Result<int>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetNumberOfDraftInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<int>> Handle(GetNumberOfDraftInvoicesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                var data = await service.GetNumberOfDraftInvoices(request, cancellationToken);

                return await Result<int>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<int>.FailureAsync(ex.Message);
            }
        }
    }
}
