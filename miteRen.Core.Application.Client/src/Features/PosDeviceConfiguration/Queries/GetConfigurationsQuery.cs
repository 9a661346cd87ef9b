/*
 * Loads the device configuration, with its registered items and window and logging settings,
 * through the device configuration service and wraps it in a Result. The query has no parameters.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetConfigurationsQuery : IRequest<Result<PosDeviceConfigurationDto>>
{
   
}

public class GetConfigurationsQueryHandler : IRequestHandler<GetConfigurationsQuery, Result<PosDeviceConfigurationDto>>
{
    public GetConfigurationsQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<PosDeviceConfigurationDto>> Handle(GetConfigurationsQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // A new scope per request keeps scoped services apart, while the handler itself holds
            // only the factory.
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                var configurations = await service.GetConfiguration(request, cancellationToken);
                // The returned configuration is passed on as success data; a failed Result comes
                // only from an exception caught below, carrying its message.
                return await Result<PosDeviceConfigurationDto>.SuccessAsync(configurations);
            }
        }
        catch (Exception ex)
        {
            return await Result<PosDeviceConfigurationDto>.FailureAsync(ex.Message);
        }
    }
}
