/*
 * Updates the text of the delivery note named by DeliveryNoteId by calling IDeliveryNoteService
 * from a DI scope created for each request. The service's boolean answer is wrapped in a
 * successful Result, so false still counts as success. Exceptions thrown anywhere in the call
 * become failed Results carrying their message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.Models;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class UpdateDeliveryNoteTextsCommand : IRequest<Result<bool>>
{
    public string DeliveryNoteId { get; set; } = string.Empty;
    /// <summary>
    /// Empty unless set; an empty text is forwarded like any other value.
    /// </summary>
    public string DeliveryNoteText { get; set; } = string.Empty;
}

public class UpdateDeliveryNoteTextsCommandHandler : IRequestHandler<UpdateDeliveryNoteTextsCommand, Result<bool>>
{
    public UpdateDeliveryNoteTextsCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateDeliveryNoteTextsCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            return await Result<bool>.SuccessAsync(await service.UpdateDeliveryNoteTexts(command, cancellationToken));
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
