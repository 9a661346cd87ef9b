/*
 * Resolves the invoice remote service from a new DI scope, passes the command to
 * SetRegisterInvoices, and returns the resulting stream of register updates inside a successful
 * Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetRegisterInvoicesCommandHandler : IRequestHandler<SetRegisterInvoicesCommand, Result<IAsyncEnumerable<InvoiceUpdateRegisterDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public SetRegisterInvoicesCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public async Task<Result<IAsyncEnumerable<InvoiceUpdateRegisterDto>>> Handle(SetRegisterInvoicesCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
        // The stream is returned without being enumerated, so the Result is a success before any
        // register update has been read.
        var result = service.SetRegisterInvoices(request, cancellationToken);
        return await Result<IAsyncEnumerable<InvoiceUpdateRegisterDto>>.SuccessAsync(result);
    }
}
