/*
 * Passes a list of InvoiceUpdatePrintCopyDto entries to the remote service's SetPrintCopyInvoices
 * and returns the stream of the same type that it yields. The handler opens a DI scope, resolves
 * IInvoiceRemoteService and forwards the whole command with the token. It then wraps the stream in
 * a success Result.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetPrintCopyInvoicesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceUpdatePrintCopyDto>>>
{
    public List<InvoiceUpdatePrintCopyDto> Invoices { get; set; }
}

public class SetPrintCopyInvoicesCommandHandler : IRequestHandler<SetPrintCopyInvoicesCommand, Result<IAsyncEnumerable<InvoiceUpdatePrintCopyDto>>>
{
    public SetPrintCopyInvoicesCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<InvoiceUpdatePrintCopyDto>>> Handle(SetPrintCopyInvoicesCommand request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IInvoiceRemoteService service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

        // The stream is not enumerated here; the caller reads it only after this handler has
        // returned.
        var result = service.SetPrintCopyInvoices(request, cancellationToken);

        return await Result<IAsyncEnumerable<InvoiceUpdatePrintCopyDto>>.SuccessAsync(result);
    }
}
