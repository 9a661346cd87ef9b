/*
 * Synchronizes a batch of delivery notes. The command carries a list of DeliveryNoteDto, and the
 * handler resolves IDeliveryNoteService in a fresh DI scope and returns the service's Result as
 * is. Any exception, whether from creating the scope, resolving the service or making the call,
 * becomes a failed Result carrying its message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using System;
using System.Collections.Generic;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class SynchronizeDeliveryNoteCommand : IRequest<Result<bool>>
{
    /// <summary>
    /// Null unless set; a null or empty list goes to the service unchecked.
    /// </summary>
    public List<DeliveryNoteDto>? DeliveryNotes { get; set; }
}

public class SynchronizeDeliveryNoteCommandHandler : IRequestHandler<SynchronizeDeliveryNoteCommand, Result<bool>>
{
    public SynchronizeDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(SynchronizeDeliveryNoteCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            return await service.SynchronizeDeliveryNotes(command, cancellationToken);
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
