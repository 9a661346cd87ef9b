/*
 * Asks the parameter service to refresh server parameters, using a service scope that is created
 * and disposed within each Handle call.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Parameter.Commands;

public class RefreshParametersCommand : IRequest<Result<bool>>
{

}

public class RefreshParametersCommandHandler : IRequestHandler<RefreshParametersCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public RefreshParametersCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<Result<bool>> Handle(RefreshParametersCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IParameterService>();

        var status = await service.RefreshServerParameters(cancellationToken);
        // A false status is still wrapped as a success carrying false, and no exception is caught,
        // so callers must check the value and expect throws to propagate.
        return await Result<bool>.SuccessAsync(status);
    }
}
