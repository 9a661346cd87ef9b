/*
 * Assigns a legal person to the delivery note named by Id, passing a LegalPersonInfoDto and an
 * integer IsTemporaryPersonId to IDeliveryNoteService. The service comes from a DI scope opened
 * for this request. Its boolean answer is wrapped in a successful Result, and any exception
 * becomes a failed Result with the message.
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

public class UpdateDeliveryNoteLegalPersonCommand : IRequest<Result<bool>>
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// An int rather than a bool, defaulting to 0, and forwarded here without interpretation.
    /// </summary>
    public int IsTemporaryPersonId { get; set; } = 0;
    /// <summary>
    /// Null unless set; not checked before the service call.
    /// </summary>
    public LegalPersonInfoDto? Person { get; set; }
}

public class UpdateDeliveryNoteLegalPersonCommandHandler : IRequestHandler<UpdateDeliveryNoteLegalPersonCommand, Result<bool>>
{
    public UpdateDeliveryNoteLegalPersonCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateDeliveryNoteLegalPersonCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            return await Result<bool>.SuccessAsync(await service.UpdateDeliveryNoteLegalPerson(command, cancellationToken));
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
