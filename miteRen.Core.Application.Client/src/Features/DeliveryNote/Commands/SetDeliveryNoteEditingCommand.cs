/*
 * Sets the editing state of the delivery note identified by BackendId and Year. The handler
 * delegates to IDeliveryNoteService in a per-request DI scope and wraps the service's boolean
 * answer in a successful Result. Exceptions become failed Results carrying their message.
 */
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Common.Models;
using System;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands;

public class SetDeliveryNoteEditingCommand : IRequest<Result<bool>>
{
    public string BackendId { get; set; } = string.Empty;
    public int Year { get; set; }
    /// <summary>
    /// Defaults to true, so a command that leaves it unset requests the editing state rather than
    /// clearing it.
    /// </summary>
    public bool Editing { get; set; } = true;
    /// <summary>
    /// The callback travels to the service inside the command; the default answers false for any
    /// message without prompting anyone.
    /// </summary>
    public Func<string, Task<bool>> Force { get; set; } = async message => await Task.FromResult(false);
}

public class SetDeliveryNoteEditingCommandHandler : IRequestHandler<SetDeliveryNoteEditingCommand, Result<bool>>
{
    public SetDeliveryNoteEditingCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(SetDeliveryNoteEditingCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            return await Result<bool>.SuccessAsync(await service.SetDeliveryNoteEditing(command, cancellationToken));
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
