/*
 * Triggers delivery note synchronization through IDeliveryNoteService. The command carries no data
 * and only routes the request to its handler. The handler opens a DI scope on each request,
 * returns the service's Result unchanged and converts any exception into a failed Result with its
 * message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.Models;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class SynchronizationDeliveryNoteTriggerCommand : IRequest<Result<bool>>
{
   
}

public class SynchronizationDeliveryNoteTriggerCommandHandler : IRequestHandler<SynchronizationDeliveryNoteTriggerCommand, Result<bool>>
{
    public SynchronizationDeliveryNoteTriggerCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(SynchronizationDeliveryNoteTriggerCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            // The service's own Result, success or failure, goes back to the caller as is.
            return await service.TriggerSynchronization(command, cancellationToken);
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
