/*
 * Sends fiscalization updates for a list of invoices to the invoice remote service. MediatR routes
 * the command to the handler. The handler opens a DI scope, resolves IInvoiceRemoteService, passes
 * it the whole command with the token, and wraps the returned stream in a success result.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetFiscalizationInvoicesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceUpdateFiscalizationDto>>>
{
    public List<InvoiceUpdateFiscalizationDto> Invoices { get; set; }
}

public class SetFiscalizationInvoicesCommandHandler : IRequestHandler<SetFiscalizationInvoicesCommand, Result<IAsyncEnumerable<InvoiceUpdateFiscalizationDto>>>
{
    public SetFiscalizationInvoicesCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<InvoiceUpdateFiscalizationDto>>> Handle(SetFiscalizationInvoicesCommand request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        // Throws if IInvoiceRemoteService is not registered, and nothing here catches it.
        IInvoiceRemoteService service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

        // The stream is not iterated here; the caller enumerates it after Handle returns.
        var result = service.SetFiscalizationInvoices(request, cancellationToken);

        return await Result<IAsyncEnumerable<InvoiceUpdateFiscalizationDto>>.SuccessAsync(result);
    }
}
