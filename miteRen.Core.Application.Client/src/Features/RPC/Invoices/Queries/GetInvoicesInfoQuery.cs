/*
 * Fetches invoice info from the remote invoice service through MediatR. The handler opens an async
 * service scope, resolves IInvoiceRemoteService and passes it the whole query, with its DateFrom
 * and the cancellation token. The returned async stream is wrapped in a successful Result. An
 * exception thrown while resolving the service or starting the call becomes a failed Result that
 * carries only the exception's message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries
{
    public class GetInvoicesInfoQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceInfoDto>>>
    {
        public DateTime DateFrom { get; set; } = DateTime.MinValue;
    }

    public class GetInvoicesInfoQueryHandler : IRequestHandler<GetInvoicesInfoQuery, Result<IAsyncEnumerable<InvoiceInfoDto>>>
    {
        public GetInvoicesInfoQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IAsyncEnumerable<InvoiceInfoDto>>> Handle(GetInvoicesInfoQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var scope = ServiceScopeFactory.CreateAsyncScope();
                try
                {
                    var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
                    // GetInvoicesInfo is not awaited, so the Result holds the stream itself, and
                    // errors raised while it is enumerated reach whoever enumerates it, not this
                    // catch.
                    var result = service.GetInvoicesInfo(request, cancellationToken);
                    return Result<IAsyncEnumerable<InvoiceInfoDto>>.Success(result);
                }
                finally
                {
                    await scope.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                return Result<IAsyncEnumerable<InvoiceInfoDto>>.Failure(ex.Message);
            }
        }
    }
}
