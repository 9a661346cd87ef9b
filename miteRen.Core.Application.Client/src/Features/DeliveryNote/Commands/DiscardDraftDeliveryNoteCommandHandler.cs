/*
 * MediatR handler that discards a draft delivery note by resolving IDeliveryNoteService from a
 * fresh DI scope on each request. It wraps the service's boolean answer in a successful Result,
 * and any exception becomes a failed Result carrying its message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.Models;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class DiscardDraftDeliveryNoteCommandHandler : IRequestHandler<DiscardDraftDeliveryNoteCommand, Result<bool>>
{
    public DiscardDraftDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(DiscardDraftDeliveryNoteCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // A new scope per call bounds the lifetime of the service and its scoped dependencies
            // to this request, and the using disposes them when Handle returns.
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            return await Result<bool>.SuccessAsync(await service.DiscardDraftDeliveryNote(command, cancellationToken));
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
