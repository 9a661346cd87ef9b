/*
 * Asks the device configuration service for its first device configuration entry and returns it in
 * a Result; the query carries no parameters.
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

public class GetFirstDeviceQuery : IRequest<Result<PosDeviceConfigurationItemDto>>
{
    
}

public class GetFirstDeviceQueryHandler : IRequestHandler<GetFirstDeviceQuery, Result<PosDeviceConfigurationItemDto>>
{
    public GetFirstDeviceQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<PosDeviceConfigurationItemDto>> Handle(GetFirstDeviceQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Resolving inside a new scope gives the service its own scoped dependencies, and the
            // scope ends when the method returns.
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                var data = await service.GetFirstDevice(request, cancellationToken);
                // The entry is passed on as success data; only an exception caught below produces
                // a failed Result, with the exception's message.
                return await Result<PosDeviceConfigurationItemDto>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            return await Result<PosDeviceConfigurationItemDto>.FailureAsync(ex.Message);
        }
    }
}
