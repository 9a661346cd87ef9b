/*
 * Edits an advance on a delivery note: the command names the note by Id and carries the
 * AdvanceDto. The handler resolves IDeliveryNoteService in its own DI scope and returns the
 * service's Result unchanged. Exceptions thrown while resolving or calling the service become a
 * failed Result with the exception message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class EditDeliveryNoteAdvanceCommand : IRequest<Result>
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Null unless set; the handler passes it on without checking.
    /// </summary>
    public AdvanceDto? Advance { get; set; }
}

public class EditDeliveryNoteAdvanceCommandHandler : IRequestHandler<EditDeliveryNoteAdvanceCommand, Result>
{
    public EditDeliveryNoteAdvanceCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result> Handle(EditDeliveryNoteAdvanceCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            return await service.EditDeliveryNoteAdvance(command, cancellationToken);
        }
        catch (Exception ex)
        {
            return await Result.FailureAsync(ex.Message);
        }
    }
}
