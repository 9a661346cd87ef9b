/*
 * Handles RevertPaymentChangeCommand by resolving IInvoiceService in a new async DI scope and
 * calling RevertPaymentChange with the command and cancellation token.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands;

public class RevertPaymentChangeCommandHandler : IRequestHandler<RevertPaymentChangeCommand, Result>
{
    public RevertPaymentChangeCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result> Handle(RevertPaymentChangeCommand command, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = ServiceScopeFactory.CreateAsyncScope();

            // The service's own Result is returned as is, so its failures reach the caller
            // unchanged. The scope is disposed after the awaited call completes.
            return await scope.ServiceProvider.GetRequiredService<IInvoiceService>().RevertPaymentChange(command, cancellationToken);
        }
        catch (Exception ex)
        {
            // An exception from the scope, the resolution or the service call becomes a failure
            // carrying only its message.
            return Result<InvoicePosTerminalLogDto>.Failure(ex.Message);
        }

    }
}
