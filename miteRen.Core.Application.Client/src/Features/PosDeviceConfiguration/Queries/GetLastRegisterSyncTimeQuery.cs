/*
 * Gets the last register sync time for one device, named by company, business premise and
 * electronic device id, from the device configuration service and returns it in a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetLastRegisterSyncTimeQuery : IRequest<Result<DateTime?>>
{
    public string CompanyID { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    /// <summary>
    /// All three ids default to empty strings, so unset ones are sent as empty rather than null.
    /// </summary>
    public string ElectronicDeviceID { get; set; } = string.Empty;
}

public class GetLastRegisterSyncTimeQueryHandler : IRequestHandler<GetLastRegisterSyncTimeQuery, Result<DateTime?>>
{
    public GetLastRegisterSyncTimeQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<DateTime?>> Handle(GetLastRegisterSyncTimeQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                var data = await service.GetLastRegisterSyncTime(request, cancellationToken);
                // The answer is nullable, and a null time is returned as successful data; failures
                // come only from caught exceptions.
                return await Result<DateTime?>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            return await Result<DateTime?>.FailureAsync(ex.Message);
        }
    }
}
