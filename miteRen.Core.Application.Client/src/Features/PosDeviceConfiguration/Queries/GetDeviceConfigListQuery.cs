/*
 * Fetches the device configuration entries as a sequence from the device configuration service and
 * wraps them in a Result; the query takes no parameters.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetDeviceConfigListQuery : IRequest<Result<IEnumerable<PosDeviceConfigurationItemDto>>>
{

}

public class GetDeviceConfigListQueryHandler : IRequestHandler<GetDeviceConfigListQuery, Result<IEnumerable<PosDeviceConfigurationItemDto>>>
{
    public GetDeviceConfigListQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IEnumerable<PosDeviceConfigurationItemDto>>> Handle(GetDeviceConfigListQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Each request gets its own scope, so scoped dependencies of the service are not
            // shared between requests.
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                var data = await service.GetDeviceConfigList(request, cancellationToken);
                // An empty sequence is still success data; a failed Result comes only from an
                // exception caught below, with its message.
                return await Result<IEnumerable<PosDeviceConfigurationItemDto>>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            return await Result<IEnumerable<PosDeviceConfigurationItemDto>>.FailureAsync(ex.Message);
        }
    }
}
