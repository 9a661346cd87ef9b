/*
 * GetVoucherItemsQuery has no members and only selects the handler. The handler opens a DI scope
 * per call, asks IInvoiceService for the voucher list, and wraps the list in a successful Result.
 * Any exception is caught and returned as a failed Result with the exception message, so callers
 * check the Result instead of catching.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetVoucherItemsQuery : IRequest<Result<List<VoucherDto>>>
    {
    }

    public class GetVoucherItemsQueryHandler : IRequestHandler<GetVoucherItemsQuery, Result<List<VoucherDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetVoucherItemsQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<List<VoucherDto>>> Handle(GetVoucherItemsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                // The list is awaited inside the using block, so the service finishes before the
                // scope and its scoped dependencies are disposed.
                var data = await service.GetVoucherItems(request, cancellationToken);

                return await Result<List<VoucherDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<List<VoucherDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
