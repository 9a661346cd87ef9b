/*
 * GetTempInvoicesQuery has no members, so sending it is the whole request. Its handler resolves
 * IInvoiceService in a per-call DI scope, calls GetInvoiceWithTempId and wraps the returned
 * sequence in a successful Result. Any exception becomes a failed Result carrying the exception
 * message.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetTempInvoicesQuery : IRequest<Result<IEnumerable<InvoiceDto>>>
    {
    }

    public class GetTempInvoicesQueryHandler : IRequestHandler<GetTempInvoicesQuery, Result<IEnumerable<InvoiceDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }
        public GetTempInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<IEnumerable<InvoiceDto>>> Handle(GetTempInvoicesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                // The sequence is put into the Result as returned. If it is lazily evaluated, it
                // is enumerated only after this scope has been disposed.
                var data = await service.GetInvoiceWithTempId(request, cancellationToken);

                return await Result<IEnumerable<InvoiceDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<IEnumerable<InvoiceDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
