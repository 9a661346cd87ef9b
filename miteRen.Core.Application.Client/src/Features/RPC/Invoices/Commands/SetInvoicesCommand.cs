/*
 * Passes a list of invoices to the remote service's SetInvoices and returns the stream it yields.
 * The handler opens a DI scope and resolves IInvoiceRemoteService. It hands over the whole
 * command, including the RequestInvoiceNumber flag, and wraps the stream in a success result
 * without enumerating it.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetInvoicesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceDto>>>
{
    public List<InvoiceDto> Invoices { get; set; }

    /// <summary>
    /// The handler never reads this flag; it travels to the remote service with the rest of the
    /// command and defaults to false.
    /// </summary>
    public bool RequestInvoiceNumber { get; set; }

}

public class SetInvoicesCommandHandler : IRequestHandler<SetInvoicesCommand, Result<IAsyncEnumerable<InvoiceDto>>>
{
    public SetInvoicesCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<InvoiceDto>>> Handle(SetInvoicesCommand request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IInvoiceRemoteService service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
        return await Result<IAsyncEnumerable<InvoiceDto>>.SuccessAsync(service.SetInvoices(request, cancellationToken));
    }
}
