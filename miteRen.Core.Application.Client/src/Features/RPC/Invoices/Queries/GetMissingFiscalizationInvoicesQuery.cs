/*
 * Streams the invoices the remote service reports as missing fiscalization for a list of submitted
 * lookups. Handle returns at once with a successful Result around a lazy iterator. That iterator
 * opens its own async scope, resolves IInvoiceRemoteService and forwards each item the remote
 * stream yields. The scope and the remote call therefore live exactly as long as the consumer's
 * enumeration.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries
{
    public class GetMissingFiscalizationInvoicesQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceFiscalizationLookupDto>>>
    {
        public List<InvoiceFiscalizationLookupDto> Invoices { get; set; } = [];
    }

    public class GetMissingFiscalizationInvoicesQueryHandler : IRequestHandler<GetMissingFiscalizationInvoicesQuery, Result<IAsyncEnumerable<InvoiceFiscalizationLookupDto>>>
    {
        public GetMissingFiscalizationInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public Task<Result<IAsyncEnumerable<InvoiceFiscalizationLookupDto>>> Handle(GetMissingFiscalizationInvoicesQuery request, CancellationToken cancellationToken)
        {
            // Calling the iterator method runs none of its body, so the Result is built before any
            // scope or remote call exists. Resolution or remote errors surface while enumerating,
            // not as a failed Result.
            return Result<IAsyncEnumerable<InvoiceFiscalizationLookupDto>>.SuccessAsync(GetMissingFiscalizationInvoices(request, cancellationToken));
        }

        private async IAsyncEnumerable<InvoiceFiscalizationLookupDto> GetMissingFiscalizationInvoices(
            GetMissingFiscalizationInvoicesQuery request,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // Declared inside the iterator, the scope is disposed when enumeration finishes,
            // breaks early or the enumerator is disposed.
            await using var scope = ServiceScopeFactory.CreateAsyncScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

            await foreach (var invoice in service.GetMissingFiscalizationInvoices(request, cancellationToken)
                .WithCancellation(cancellationToken))
            {
                yield return invoice;
            }
        }
    }
}
