/*
 * Validates an invoice by resolving the remote invoice service inside a new async DI scope and
 * returning that service's Result. Any exception becomes a failed Result that carries only the
 * exception message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;

public class ValidateInvoiceQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<ValidateInvoiceQuery, Result>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result> Handle(ValidateInvoiceQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The await using disposes the scope asynchronously, and only after the awaited
            // validation has finished.
            await using var scope = ServiceScopeFactory.CreateAsyncScope();

            var echoService = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
            return await echoService.ValidateInvoice(request, cancellationToken);
        }
        catch (Exception ex)
        {
            return Result.Failure(ex.Message);
        }
    }
}
