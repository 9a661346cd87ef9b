/*
 * Forwards an UpdateWindowConfigCommand to the device configuration service's UpdateWindowConfig,
 * resolved from a scope created per call, and turns any exception into a failure result carrying
 * its message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class UpdateWindowConfigCommandHandler : IRequestHandler<UpdateWindowConfigCommand, Result<bool>>
{
    public UpdateWindowConfigCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateWindowConfigCommand request, CancellationToken cancellationToken)
    {

        try
        {
            // The scope is disposed when the try block exits, before the catch runs.
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

            var isOk = await service.UpdateWindowConfig(request, cancellationToken);

            // A false reply is still returned as a success holding false.
            return await Result<bool>.SuccessAsync(isOk);
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
