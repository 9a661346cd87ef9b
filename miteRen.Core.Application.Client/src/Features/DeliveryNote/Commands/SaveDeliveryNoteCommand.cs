/*
 * Saves a delivery note through IDeliveryNoteService, resolved from a DI scope opened on each
 * request. The command identifies the note by DeliveryNoteId and also carries a backend number,
 * CompoundMode and a year, which the handler forwards without reading. The returned DTO is wrapped
 * in a successful Result; any exception becomes a failed Result with its message.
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

public class SaveDeliveryNoteCommand : IRequest<Result<DeliveryNoteDto>>
{
    public string DeliveryNoteId { get; set; } = string.Empty;

    public string BackendDeliveryNoteNumber { get; set; } = string.Empty;

    /// <summary>
    /// Both integers default to 0 and reach the service untouched when the caller leaves them
    /// unset.
    /// </summary>
    public int CompoundMode { get; set; } = 0;
    public int DeliveryNoteYear { get; set; } = 0;
}

public class SaveDeliveryNoteCommandHandler : IRequestHandler<SaveDeliveryNoteCommand, Result<DeliveryNoteDto>>
{
    public SaveDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<DeliveryNoteDto>> Handle(SaveDeliveryNoteCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            var deliveryNote = await service.SaveDeliveryNote(command, cancellationToken);

            return await Result<DeliveryNoteDto>.SuccessAsync(deliveryNote);
        }
        catch (Exception ex)
        {
            return await Result<DeliveryNoteDto>.FailureAsync(ex.Message);
        }
    }
}
