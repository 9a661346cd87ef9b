/*
 * Handles SetInvoiceForSynchronizationCommand by resolving IInvoiceService from a new async scope
 * and awaiting MarkInvoiceForSynchronization with the command, so scoped services live only for
 * this one call.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;


namespace miteRen.Core.Application.Client.Features.Invoice.Commands;

/// <summary>
/// Passes the service result through unchanged; exceptions become failures with the message only.
/// </summary>
public class SetInvoiceForSynchronizationCommandHandler : IRequestHandler<SetInvoiceForSynchronizationCommand, Result>
{
    public SetInvoiceForSynchronizationCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result> Handle(SetInvoiceForSynchronizationCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // The scope is disposed asynchronously only after the awaited service call has
            // finished.
            await using var scope = ServiceScopeFactory.CreateAsyncScope();

            return await scope.ServiceProvider.GetRequiredService<IInvoiceService>().MarkInvoiceForSynchronization(command, cancellationToken);
        }
        catch (Exception ex)
        {
            // Errors from resolving the service, such as a missing registration, also land here;
            // the exception type and stack trace are dropped.
            return Result<InvoicePosTerminalLogDto>.Failure(ex.Message);
        }

    }
}
