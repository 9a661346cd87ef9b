/*
 * Gets a count from the device configuration service's GetDeviceConfigCount and returns it in a
 * Result; the query carries no filter.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetDeviceConfigCountQuery : IRequest<Result<int>> { }

public class GetDeviceConfigCountQueryHandler : IRequestHandler<GetDeviceConfigCountQuery, Result<int>>
{
    public GetDeviceConfigCountQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<int>> Handle(GetDeviceConfigCountQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The scope stays open until the awaited count returns, and is then disposed.
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                var count = await service.GetDeviceConfigCount(request, cancellationToken);
                // A count of zero is still a success; only an exception gives a failed Result with
                // its message.
                return await Result<int>.SuccessAsync(count);
            }
        }
        catch (Exception ex)
        {
            return await Result<int>.FailureAsync(ex.Message);
        }
    }
}
