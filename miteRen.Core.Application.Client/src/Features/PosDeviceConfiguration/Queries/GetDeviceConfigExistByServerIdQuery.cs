/*
 * Asks the device configuration service whether a configuration exists for a given server id and
 * returns the answer in a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetDeviceConfigExistByServerIdQuery : IRequest<Result<bool>>
{
    /// <summary>
    /// Defaults to empty, so a query sent without setting it still reaches the service with an
    /// empty id.
    /// </summary>
    public string ServerId { get; set; } = string.Empty;
}

public class GetDeviceConfigExistByServerIdQueryHandler : IRequestHandler<GetDeviceConfigExistByServerIdQuery, Result<bool>>
{
    public GetDeviceConfigExistByServerIdQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(GetDeviceConfigExistByServerIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                // The whole query object is passed, so the service gets ServerId through it.
                var exist = await service.GetDeviceConfigExistByServerId(request, cancellationToken);
                // A false answer is a success; a failed Result comes only from a caught exception.
                return await Result<bool>.SuccessAsync(exist);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
