/*
 * Fetches one delivery note through the remote service resolved from a new DI scope.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;

public class GetDeliveryNoteQueryHandler : IRequestHandler<GetDeliveryNoteQuery, Result<DeliveryNoteDto>>
{
    public readonly IServiceScopeFactory ServiceScopeFactory;

    public GetDeliveryNoteQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
    public async Task<Result<DeliveryNoteDto>> Handle(GetDeliveryNoteQuery request, CancellationToken cancellationToken)
    {
        // Unlike the other delivery note handlers, this one wraps scope creation, service
        // resolution and the awaited call in a try. Any exception therefore becomes a failed
        // Result that carries only the exception message.
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteRemoteService>();
            return await Result<DeliveryNoteDto>.SuccessAsync(await service.GetDeliveryNote(request, cancellationToken));
        }
        catch (Exception ex)
        {
            return await Result<DeliveryNoteDto>.FailureAsync(ex.Message);
        }
    }
}
