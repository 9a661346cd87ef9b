/*
 * Creates a delivery note from the DeliveryNoteDto carried by the command, delegating to
 * IDeliveryNoteService in a per-request DI scope. The service builds the Result itself and the
 * handler returns it unchanged. The handler adds only exception handling, turning any throw into a
 * failed Result with the message.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class NewDeliveryNoteCommand : IRequest<Result<DeliveryNoteDto>>
{
    /// <summary>
    /// Null unless the caller sets it, and not checked here before the service receives it.
    /// </summary>
    public DeliveryNoteDto? DeliveryNote { get; set; }
}

public class NewDeliveryNoteCommandHandler : IRequestHandler<NewDeliveryNoteCommand, Result<DeliveryNoteDto>>
{
    public NewDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<DeliveryNoteDto>> Handle(NewDeliveryNoteCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            return await service.NewDeliveryNote(command, cancellationToken);
        }
        catch (Exception ex)
        {
            return await Result<DeliveryNoteDto>.FailureAsync(ex.Message);
        }
    }
}
