/*
 * Command with no data that asks the register service to start synchronization. The handler opens
 * a fresh DI scope per call, resolves IRegisterService, and returns the service's boolean wrapped
 * in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.Register.Commands;

public class SynchronizationRegisterTriggerCommand : IRequest<Result<bool>>
{ }

public class SynchronizationRegisterTriggerCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SynchronizationRegisterTriggerCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(SynchronizationRegisterTriggerCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                // The whole command is passed in even though it carries nothing, so the service's
                // signature takes the command type.
                bool sync = await service.TriggerSynchronization(command, cancellationToken);
                return await Result<bool>.SuccessAsync(sync);
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from resolving the service, becomes a failure with the
            // outer message.
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
