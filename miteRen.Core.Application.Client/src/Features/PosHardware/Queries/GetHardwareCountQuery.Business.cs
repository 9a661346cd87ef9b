/*
 * Declares a parameterless query typed to return an int, and a handler for GetHardwareInfoQuery.
 * The handler resolves the hardware configuration service in a fresh DI scope, passes the query
 * through, and wraps the returned info in a Result. Any exception, including one thrown while
 * resolving the service, becomes a failure carrying its message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class GetHardwareCountQuery : IRequest<Result<int>>;

public class GetHardwareInfoQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetHardwareInfoQuery, Result<PosHardwareInfoDto>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<PosHardwareInfoDto>> Handle(GetHardwareInfoQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                // There is no null check, so whatever the service returns goes straight to
                // SuccessAsync.
                var info = await service.GetHardwareInfo(request, cancellationToken);

                return await Result<PosHardwareInfoDto>.SuccessAsync(info);
            }
        }
        catch (Exception ex)
        {
            return await Result<PosHardwareInfoDto>.FailureAsync(ex.Message);
        }
    }
}
