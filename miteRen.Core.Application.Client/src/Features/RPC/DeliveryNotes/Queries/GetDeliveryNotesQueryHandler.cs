/*
 * Resolves the delivery note remote service from a new DI scope and returns its awaited delivery
 * note list.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;

public class GetDeliveryNotesQueryHandler : IRequestHandler<GetDeliveryNotesQuery, Result<DeliveryNoteListModel>>
{
    public GetDeliveryNotesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<DeliveryNoteListModel>> Handle(GetDeliveryNotesQuery request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteRemoteService>();
        // Exceptions from the awaited call are not caught here, so they pass to the mediator's
        // caller instead of becoming a failed Result.
        return await Result<DeliveryNoteListModel>.SuccessAsync(await service.GetDeliveryNotes(request, cancellationToken));
    }
}
