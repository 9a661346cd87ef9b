/*
 * Updates a single delivery note item from the DeliveryNoteItemDto in the command, delegating to
 * IDeliveryNoteService resolved from a per-request DI scope. The service's answer, which the
 * result type allows to be null, is wrapped in a successful Result. Any exception becomes a failed
 * Result with its message.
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

public class UpdateDeliveryNoteItemCommand : IRequest<Result<DeliveryNoteItemDto?>>
{
    /// <summary>
    /// Null unless set; passed on without a check.
    /// </summary>
    public DeliveryNoteItemDto? DeliveryNoteItem { get; set; }
}

public class UpdateDeliveryNoteItemCommandHandler : IRequestHandler<UpdateDeliveryNoteItemCommand, Result<DeliveryNoteItemDto?>>
{
    public UpdateDeliveryNoteItemCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<DeliveryNoteItemDto?>> Handle(UpdateDeliveryNoteItemCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            var results = await service.UpdateDeliveryNoteItem(command, cancellationToken);
            // A null item from the service is still reported as success, so callers must check the
            // value itself.
            return await Result<DeliveryNoteItemDto?>.SuccessAsync(results);
        }
        catch (Exception ex)
        {
            return await Result<DeliveryNoteItemDto?>.FailureAsync(ex.Message);
        }
    }
}
