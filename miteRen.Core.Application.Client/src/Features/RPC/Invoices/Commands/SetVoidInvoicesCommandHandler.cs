/*
 * Resolves the invoice remote service from a new DI scope and returns its SetVoidInvoices stream
 * wrapped in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetVoidInvoicesCommandHandler : IRequestHandler<SetVoidInvoicesCommand, Result<IAsyncEnumerable<InvoiceUpdateVoidDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public SetVoidInvoicesCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public async Task<Result<IAsyncEnumerable<InvoiceUpdateVoidDto>>> Handle(SetVoidInvoicesCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
        // The stream is not read here, so the success Result says nothing about individual voids;
        // their outcomes come only while the caller enumerates it.
        var result = service.SetVoidInvoices(request, cancellationToken);
        return await Result<IAsyncEnumerable<InvoiceUpdateVoidDto>>.SuccessAsync(result);
    }
}
