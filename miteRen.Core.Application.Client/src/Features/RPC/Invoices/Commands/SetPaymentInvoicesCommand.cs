/*
 * Passes a list of invoices to the remote service's SetPaymentInvoices and returns the stream of
 * InvoiceDto it yields. The handler opens a DI scope, resolves IInvoiceRemoteService and forwards
 * the whole command with the token. It then wraps the stream in a success result without
 * enumerating it.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetPaymentInvoicesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceDto>>>
{
    public List<InvoiceDto> Invoices { get; set; }
}

public class SetPaymentInvoicesCommandHandler : IRequestHandler<SetPaymentInvoicesCommand, Result<IAsyncEnumerable<InvoiceDto>>>
{
    public SetPaymentInvoicesCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<InvoiceDto>>> Handle(SetPaymentInvoicesCommand request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        // Throws if the service is not registered, and the exception reaches the sender because
        // nothing here catches it.
        IInvoiceRemoteService service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

        var result = service.SetPaymentInvoices(request, cancellationToken);

        return await Result<IAsyncEnumerable<InvoiceDto>>.SuccessAsync(result);
    }
}
