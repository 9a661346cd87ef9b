/*
 * Saves one parameter by handing the whole command, including the SaveRemotely flag, to the
 * parameter service resolved in a per-call scope.
 */
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using MediatR;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Parameter.Commands;
public class SaveParameterCommand : IRequest<bool>
{
    /// <summary>
    /// Read by the service, not by this handler.
    /// </summary>
    public bool SaveRemotely { get; set; }
    public ParameterDto Parameter { get; set; } = null;
}

public class SaveParameterCommandHandler : IRequestHandler<SaveParameterCommand, bool>
{
    public SaveParameterCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<bool> Handle(SaveParameterCommand command, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IParameterService>();


        var status = await service.SaveParameter(command, cancellationToken);


        // The handler returns the service's status as a plain bool, not a Result, and catches
        // nothing, so exceptions reach the caller.
        return await Task.FromResult(status);
    }
}
