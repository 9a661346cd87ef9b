/*
 * Request and handler that start invoice synchronization. The command has no properties and serves
 * only as a signal. The handler resolves IInvoiceService in a fresh DI scope and returns the
 * Result from TriggerSynchronization unchanged. The scope is disposed once that awaited call
 * completes, and any exception is returned as a failure result with its message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class SynchronizationInvoiceTriggerCommand : IRequest<Result<bool>>
    {
    }

    public class SynchronizationInvoiceTriggerCommandHandler : IRequestHandler<SynchronizationInvoiceTriggerCommand, Result<bool>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public SynchronizationInvoiceTriggerCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<bool>> Handle(SynchronizationInvoiceTriggerCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                return await service.TriggerSynchronization(command, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
