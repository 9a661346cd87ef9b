/*
 * Resolves the delivery note remote service from a fresh DI scope for each request and returns the
 * Result of its SetDeliveryNoteEditing call unchanged.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;

public class SetDeliveryNoteEditingCommandHandler : IRequestHandler<SetDeliveryNoteEditingCommand, Result>
{
    public SetDeliveryNoteEditingCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result> Handle(SetDeliveryNoteEditingCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteRemoteService>();
        // The call is awaited inside the using scope, so it finishes before the scope is disposed.
        return await service.SetDeliveryNoteEditing(request, cancellationToken);
    }
}
