/*
 * Removes a delivery note item. The command carries the DeliveryNoteItemDto, and the handler
 * resolves IDeliveryNoteService in a fresh DI scope, calls it and wraps its boolean answer in a
 * successful Result. Exceptions are caught and returned as failed Results carrying the message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class RemoveDeliveryNoteItemCommand : IRequest<Result<bool>>
{
    /// <summary>
    /// Holds a single item rather than a whole note, and stays null unless set.
    /// </summary>
    public DeliveryNoteItemDto? DeliveryNote { get; set; }
}

public class RemoveDeliveryNoteItemCommandHandler : IRequestHandler<RemoveDeliveryNoteItemCommand, Result<bool>>
{
    public RemoveDeliveryNoteItemCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(RemoveDeliveryNoteItemCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            var results = await service.RemoveDeliveryNoteItem(command, cancellationToken);

            // A false from the service is still a successful Result, so callers must check the
            // carried value and not only the success state.
            return await Result<bool>.SuccessAsync(results);
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
