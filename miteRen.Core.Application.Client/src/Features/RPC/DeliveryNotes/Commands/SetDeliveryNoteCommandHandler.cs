/*
 * Resolves the delivery note remote service from a new DI scope and returns its SetDeliveryNotes
 * stream wrapped in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;

public class SetDeliveryNoteCommandHandler : IRequestHandler<SetDeliveryNoteCommand, Result<IAsyncEnumerable<DeliveryNoteDto>>>
{
    public SetDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<DeliveryNoteDto>>> Handle(SetDeliveryNoteCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteRemoteService>();
        // Handle does not enumerate the stream, so the success Result is set before any delivery
        // note is read.
        return await Result<IAsyncEnumerable<DeliveryNoteDto>>.SuccessAsync(service.SetDeliveryNotes(request, cancellationToken));
    }
}
