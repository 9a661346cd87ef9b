/*
 * Resolves the delivery note remote service from a new DI scope and wraps its
 * SetPrintCopyDeliveryNotes stream in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;

public class SetPrintCopyDeliveryNotesCommandHandler : IRequestHandler<SetPrintCopyDeliveryNotesCommand, Result<IAsyncEnumerable<DeliveryNoteUpdatePrintCopyDto>>>
{
    public SetPrintCopyDeliveryNotesCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<DeliveryNoteUpdatePrintCopyDto>>> Handle(SetPrintCopyDeliveryNotesCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteRemoteService>();
        // The stream is not enumerated here, so this handler always reports success, and each
        // update's outcome appears only as the caller reads the stream.
        var result = service.SetPrintCopyDeliveryNotes(request, cancellationToken);
        return await Result<IAsyncEnumerable<DeliveryNoteUpdatePrintCopyDto>>.SuccessAsync(result);
    }
}
