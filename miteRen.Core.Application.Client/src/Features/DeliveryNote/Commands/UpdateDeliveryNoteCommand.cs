/*
 * Updates a whole delivery note from the DeliveryNoteDto carried by the command. The handler
 * resolves IDeliveryNoteService from a per-request DI scope and wraps the service's boolean answer
 * in a successful Result. Any exception becomes a failed Result with its message.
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

public class UpdateDeliveryNoteCommand : IRequest<Result<bool>>
{
    /// <summary>
    /// Null unless set; not checked before the service receives it.
    /// </summary>
    public DeliveryNoteDto? DeliveryNote { get; set; }
}

public class UpdateDeliveryNoteCommandHandler : IRequestHandler<UpdateDeliveryNoteCommand, Result<bool>>
{
    public UpdateDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateDeliveryNoteCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            // A false answer is still delivered as success; the carried value is the only sign of
            // it.
            return await Result<bool>.SuccessAsync(await service.UpdateDeliveryNote(command, cancellationToken));
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
