/*
 * Makes the parameter service set the FURS number status parameter; the command carries no data,
 * so the handler only creates a scope, calls the service and wraps its answer.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Parameter.Commands;

public class SetFURSNumberStatusCommand : IRequest<Result<bool>>
{
}

public class SetFURSNumberStatusCommandHandler : IRequestHandler<SetFURSNumberStatusCommand, Result<bool>>
{
    public SetFURSNumberStatusCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(SetFURSNumberStatusCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IParameterService>();

        var status = await service.SetFURSNumberStatusParameter(cancellationToken);

        // A false status still yields a success result, and exceptions are not caught here.
        return await Result<bool>.SuccessAsync(status);
    }
}
