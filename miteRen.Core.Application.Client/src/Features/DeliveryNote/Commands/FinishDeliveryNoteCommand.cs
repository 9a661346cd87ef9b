/*
 * Finishes the delivery note identified by Id through IDeliveryNoteService, which is resolved from
 * a DI scope created for each request. The DTO the service returns is wrapped in a successful
 * Result. Any exception, including a missing service registration, becomes a failed Result
 * carrying its message.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class FinishDeliveryNoteCommand : IRequest<Result<DeliveryNoteDto>>
{
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// Passed through to the service untouched; it stays 0 unless the caller sets it.
    /// </summary>
    public int CompoundMode { get; set; } = 0;
}

public class FinishDeliveryNoteCommandHandler : IRequestHandler<FinishDeliveryNoteCommand, Result<DeliveryNoteDto>>
{
    public FinishDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<DeliveryNoteDto>> Handle(FinishDeliveryNoteCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            var deliveryNote = await service.FinishDeliveryNote(command, cancellationToken);

            // The service's DTO is wrapped exactly as returned; the caller learns of failures only
            // through the exceptions caught below.
            return await Result<DeliveryNoteDto>.SuccessAsync(deliveryNote);
        }
        catch (Exception ex)
        {
            return await Result<DeliveryNoteDto>.FailureAsync(ex.Message);
        }
    }
}
