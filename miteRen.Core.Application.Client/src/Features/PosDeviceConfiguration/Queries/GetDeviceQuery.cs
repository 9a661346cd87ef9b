/*
 * Looks up one device configuration entry by company, business premise and electronic device id
 * through the device configuration service and returns it in a Result.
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

public class GetDeviceQuery : IRequest<Result<PosDeviceConfigurationItemDto>>
{
    /// <summary>
    /// These carry the same names as the parts joined into PosDeviceConfigurationItemDto.Id, e.g.
    /// C1, P2, D3 for C1_P2_D3; all default to empty.
    /// </summary>
    public string CompanyID { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
}

public class GetDeviceQueryHandler : IRequestHandler<GetDeviceQuery, Result<PosDeviceConfigurationItemDto>>
{
    public GetDeviceQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<PosDeviceConfigurationItemDto>> Handle(GetDeviceQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                // The whole query, with its three ids, is handed to the service.
                var data = await service.GetDevice(request, cancellationToken);
                return await Result<PosDeviceConfigurationItemDto>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            // Exceptions from scope creation, service resolution or the lookup all become a failed
            // Result carrying the message.
            return await Result<PosDeviceConfigurationItemDto>.FailureAsync(ex.Message);
        }
    }
}
