/*
 * Runs the client version command through the device configuration service inside a fresh scope;
 * exceptions are caught and turned into a failed Result with the exception's message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

/// <summary>
/// Sets the client version through the device configuration service and reports its answer as the
/// result's data.
/// </summary>
public class SetClientVersionCommandHandler : IRequestHandler<SetClientVersionCommand, Result<bool>>
{
    /// <summary>
    /// Holds only the scope factory; the service is resolved per call, so it is never kept between
    /// commands.
    /// </summary>
    public SetClientVersionCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(SetClientVersionCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                // A false answer from the service still yields a successful Result with false as
                // data.
                var data = await service.SetClientVersion( request, cancellationToken);
                return await Result<bool>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
