/*
 * Removes an advance from the delivery note named by Id, calling IDeliveryNoteService from a DI
 * scope created for each request. Whatever the service returns, the handler reports a plain
 * success. Only an exception signals failure to the caller; it is caught and turned into a failed
 * Result with its message.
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

public class RemoveDeliveryNoteAdvanceCommand : IRequest<Result>
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Null unless set; forwarded inside the command without a check.
    /// </summary>
    public AdvanceDto? Advance { get; set; }
}

public class RemoveDeliveryNoteAdvanceCommandHandler : IRequestHandler<RemoveDeliveryNoteAdvanceCommand, Result>
{
    public RemoveDeliveryNoteAdvanceCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result> Handle(RemoveDeliveryNoteAdvanceCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            // The returned value is not read; the success below is sent regardless of it.
            var results = await service.RemoveDeliveryNoteAdvance(command, cancellationToken);

            return await Result.SuccessAsync();
        }
        catch (Exception ex)
        {
            return await Result.FailureAsync(ex.Message);
        }
    }
}
