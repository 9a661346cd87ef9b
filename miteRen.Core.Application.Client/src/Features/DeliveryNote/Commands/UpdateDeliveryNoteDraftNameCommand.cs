/*
 * Renames a draft delivery note. The command pairs the note Id with the new DraftName, and the
 * handler calls IDeliveryNoteService from a DI scope created for this request. The service's
 * boolean answer is wrapped in a successful Result, and exceptions become failed Results carrying
 * their message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.Models;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class UpdateDeliveryNoteDraftNameCommand : IRequest<Result<bool>>
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Empty unless set; the handler forwards it without validation.
    /// </summary>
    public string DraftName { get; set; } = string.Empty;
}

public class UpdateDeliveryNoteDraftNameCommandHandler : IRequestHandler<UpdateDeliveryNoteDraftNameCommand, Result<bool>>
{
    public UpdateDeliveryNoteDraftNameCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateDeliveryNoteDraftNameCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            // A false answer from the service still arrives as a successful Result.
            return await Result<bool>.SuccessAsync(await service.UpdateDeliveryNoteDraftName(command, cancellationToken));
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
