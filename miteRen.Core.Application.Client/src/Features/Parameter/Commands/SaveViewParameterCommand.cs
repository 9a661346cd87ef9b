/*
 * Saves a view parameter through the parameter service resolved in a per-call scope, passing the
 * command unchanged so the service sees SaveRemotely, Mode and Parameter together.
 */
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using MediatR;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Parameter.Commands;
public class SaveViewParameterCommand : IRequest<bool>
{
    public bool SaveRemotely { get; set; }
    /// <summary>
    /// The handler never reads Mode; it travels with the command, and its default is 0.
    /// </summary>
    public int Mode { get; set; } = 0;
    public ParameterDto Parameter { get; set; } = null;
}

public class SaveViewParameterCommandHandler : IRequestHandler<SaveViewParameterCommand, bool>
{
    public SaveViewParameterCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<bool> Handle(SaveViewParameterCommand command, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IParameterService>();

        var status = await service.SaveViewParameter(command, cancellationToken);

        // Returns the status as a plain bool, and exceptions are not caught.
        return await Task.FromResult(status);
    }
}
